/*
 * Holds the box list for the store and serves as the ISelectCell target of its cells. When a cell
 * reports a successful coin purchase, it starts the HUD animation and hides the XP panel until
 * that animation finishes. An empty list shows a "not available" message instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class StoreBoxScrollView : MonoBehaviour, ISelectCell
{

    public List<BoxData> items;
    public Text wipText;
    public string _drivenFrom;
    public SceneHandler _sceneHandler;
    private ScoreUpdateHandler scoreUpdateHandler;
    private GameObject xpPanel;

    /// <summary>
    /// Unsubscribes itself first so one animation shows the panel only once, then restores the XP
    /// panel.
    /// </summary>
    void OnAnimationFinished()
    {
        if (scoreUpdateHandler != null)
        {
            scoreUpdateHandler.OnAnimationCompleted -= OnAnimationFinished;
        }
        xpPanel.SetActive(true);
    }

    public void SetData(List<BoxData> boxesList,string drivenFrom, SceneHandler handler, GameObject xpPanel)
    {
        this.xpPanel = xpPanel;
        _sceneHandler = handler;
        items = boxesList;
        _drivenFrom = drivenFrom;
        if (boxesList.Count == 0)
        {
            wipText.gameObject.SetActive(true);
            wipText.text = "Boxes" + "\n" + "are not available";
        }
        else
        {

            wipText.gameObject.SetActive(false);
        }

    }
    /// <summary>
    /// Only a true selection, sent after a coin purchase, starts the HUD animation. A false
    /// selection does nothing.
    /// </summary>
    public void OnSelectCell(TableViewCell selectedCell, bool isCellSelected)
    {
        if (isCellSelected)
        {
            scoreUpdateHandler = GameManager.getInstance().dataHandler.StartHudAnimation(0, 0);
            scoreUpdateHandler.OnAnimationCompleted += OnAnimationFinished;
            xpPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Always returns false, so no cell is ever selectable through this interface.
    /// </summary>
    public bool CanSelectCell(TableViewCell selectedCell)
    {
        return false;
    }

    public Hashtable OnGetControllerData()
    {
        return null;
    }
}
