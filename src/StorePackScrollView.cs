/*
 * Lists store packs in a scroll view and hides the XP panel while a HUD score animation plays.
 * SetData runs before any other member: it stores the list, the scene handler and the XP panel,
 * and shows a "not available" message when the list is empty. Selecting a cell in the store scene
 * starts the animation and hides the panel. A completion handler then shows the panel again.
 * Closing plays a tap sound, destroys the view and runs the optional callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class StorePackScrollView : MonoBehaviour, ISelectCell
{
    public List<PackDetail> items;
    public Text wipText;
    public string _drivenFrom;
    public SceneHandler _sceneHandler;
    public GameObject xpPanel;

    public RectTransform m_Pattern = null;
    public RectTransform m_Scroll = null;
    public RectTransform m_Mask = null;
    public RectTransform m_Frame = null;

    public Text titleText;

    /// <summary>
    /// The pack category. It picks the empty-list message and whether price fields are copied in
    /// SetData.
    /// </summary>
    public EPackType packType;
    /// <summary>
    /// Optional close callback, stored by SetData and invoked by OnCloseButtonAction; may stay
    /// null.
    /// </summary>
    UnityAction m_callback;

    /// <summary>
    /// Handler from the latest StartHudAnimation call, kept so OnAnimationFinished can unsubscribe
    /// from it.
    /// </summary>
    private ScoreUpdateHandler scoreUpdateHandler;

    public void SetData(List<PackDetail> packsList, string drivenFrom, SceneHandler handler, GameObject xpPanel, EPackType packType = EPackType.Regular, UnityAction callback = null)
    {
        _sceneHandler = handler;
        this.packType = packType;
        items = packsList;

        if(packType == EPackType.CardHunterPacks)
        {
            // items and packsList are the same list, so this copies each element's price_type into
            // its own price_typ field.
            for (int i = 0; i < packsList.Count; i++)
            {
				items[i].price_typ = packsList[i].price_type;
            }
        }

        _drivenFrom = drivenFrom;
        this.xpPanel = xpPanel;
        if (packsList.Count == 0)
        {
            wipText.gameObject.SetActive(true);
            // Only the empty case sets the message text; a non-empty list just hides wipText.
            SetNoDataText(packType);
        }
        else
        {
            wipText.gameObject.SetActive(false);
        }

        m_callback = callback;
    }

    public void OnCloseButtonAction()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        Destroy(gameObject);
        // Unity defers Destroy to the end of the frame, so the callback still runs while this
        // object exists.
        m_callback?.Invoke();
    }

    private void SetNoDataText(EPackType packType)
    {
        switch (packType)
        {
            case EPackType.BattlePacks:
                wipText.text = "Battle Packs\nare not available";
                break;
            case EPackType.BoxPacks:
                wipText.text = "Box Packs\nare not available";
                break;
            case EPackType.CardHunterPacks:
                wipText.text = "Card Hunter Packs\nare not available";
                break;
            case EPackType.ContestPacks:
                wipText.text = "Contest Packs\nare not available";
                break;
            case EPackType.Regular:
                wipText.text = "Packs\nare not available";
                break;
            default:
                wipText.text = "Packs\nare not available";
                break;
        }
    }
    public void OnSelectCell(TableViewCell selectedCell, bool isCellSelected)
    {
        // Selections outside the store scene are ignored, so no animation starts and the panel
        // stays visible.
        if(GameManager.getInstance().sceneController.CurrentScene != SceneType.StoreScene)
        {
            return;
        }
        if (isCellSelected)
        {
            scoreUpdateHandler = GameManager.getInstance().dataHandler.StartHudAnimation(0f, 0f);
            // Hidden until the animation completes; OnAnimationFinished restores the panel.
            scoreUpdateHandler.OnAnimationCompleted += OnAnimationFinished;
            if(xpPanel != null)
            {
                xpPanel.SetActive(false);
            }
            
        }
    }

    public bool CanSelectCell(TableViewCell selectedCell)
    {
        // Reports false for every cell.
        return false;
    }

    public Hashtable OnGetControllerData()
    {
        return null;
    }

    void OnAnimationFinished()
    {
        if (scoreUpdateHandler != null)
        {
            // Unsubscribes only from the most recently stored handler.
            scoreUpdateHandler.OnAnimationCompleted -= OnAnimationFinished;
        }
        if (xpPanel != null)
        {
            xpPanel.SetActive(true);
        }
    }
}
