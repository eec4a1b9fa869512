/*
 * Holds the coin bundle list for the store and acts as the ISelectCell for its cells. When a cell
 * reports a selection, it starts the HUD score animation and hides the XP panel, then shows it
 * again once that animation completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoreCoinsScrollView : MonoBehaviour, ISelectCell
{

    public List<CoinsBundle> items;

    public string _drivenFrom;

    public SceneHandler _sceneHandler;

    GameObject xpPanel;

    public void SetData(List<CoinsBundle> userList, string drivenFrom, SceneHandler handler, GameObject xpPanel)
    {
        _sceneHandler = handler;
        this.items = userList;
        _drivenFrom = drivenFrom;
        this.xpPanel = xpPanel;
    }


    /// <summary>
    /// Only a true selection reacts; cells call this after a purchase or claim.
    /// </summary>
    public void OnSelectCell(TableViewCell selectedCell,bool isCellSelected)
    {
        if (isCellSelected)
        {
            scoreUpdateHandler = GameManager.getInstance().dataHandler.StartHudAnimation(0f, 0f);
            scoreUpdateHandler.OnAnimationCompleted += OnAnimationFinished;
            xpPanel.SetActive(false);
        }
    }

    ScoreUpdateHandler scoreUpdateHandler;

   void OnAnimationFinished()
    {
        if (scoreUpdateHandler != null)
            scoreUpdateHandler.OnAnimationCompleted -= OnAnimationFinished;
        xpPanel.SetActive(true);
    }

    public bool CanSelectCell(TableViewCell selectedCell)
    {
        return true;
    }

    public Hashtable OnGetControllerData()
    {
        return null;
    }
}
