/*
 * Loads the power list from the API when the view starts, fills the grid adapter on the same
 * object, and hides the XP panel while a HUD animation plays. Start shows a loading spinner and
 * requests up to "100" entries. The sixth argument is true only in the arena or inventory scene.
 * The API callback is queued onto Unity's main thread. If the component still exists and the
 * request succeeded, SetData stores the list and the adapter reloads and refreshes its data.
 * Closing is blocked while _isBoxLoading is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using DG.Tweening;

public class StorePowerScrollView : MonoBehaviour, ISelectCell
{
    public List<PowerData> items;
    public Text wipText;
    public string _drivenFrom;
    public SceneHandler _sceneHandler;
    public GameObject xpPanel;

    private ScoreUpdateHandler scoreUpdateHandler;

    public void SetData(List<PowerData> packsList, string drivenFrom, SceneHandler handler, GameObject xpPanel)
    {
        _sceneHandler = handler;
        items = packsList;
        _drivenFrom = drivenFrom;
        this.xpPanel = xpPanel;
        // An empty list shows a localized "not available" message; otherwise the message is
        // hidden.
        if(packsList.Count == 0)
        {
            wipText.gameObject.SetActive(true);
            wipText.text = LocalizationManager.Instance.GetText("PacksarenotAvailable");
        }
        else
        {
            wipText.gameObject.SetActive(false);
        }
    }

    void Start(){
        // The spinner is parented to the current view's top canvas and stopped in the queued
        // callback.
        GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
        if (GameManager.getInstance().sceneController.CurrentScene == SceneType.ArenaScene || GameManager.getInstance().sceneController.CurrentScene == SceneType.InventoryScene)
        {
            GameManager.getInstance().apiHandler.Getcombolist(true, "0", String.Empty, "100", "false", true, false, (isSuccess, packsList) => {
                // Unity objects must be touched on the main thread, so the result handling is
                // queued through the dispatcher.
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    // Unity's overloaded equality makes this false once the component is
                    // destroyed, so a late response does not touch a removed view.
                    if (this != null) { 
                        if (isSuccess) {
                            // Reuses the current field values for drivenFrom, handler and xpPanel,
                            // so only the list changes.
                            SetData(packsList, _drivenFrom, _sceneHandler, xpPanel);
                            gameObject.SetActive(true);
                            gameObject.GetComponent<frame8.ScrollRectItemsAdapter.GridExample.ArenaStorePack>().udapteData();
                            gameObject.GetComponent<frame8.ScrollRectItemsAdapter.GridExample.ArenaStorePack>().Refresh();
                        }
                    }
                    // Runs on success, failure or destruction, so the spinner never stays up after
                    // the response arrives.
                    GameManager.getInstance().stopLoadingSpinner();
                });
            });
        }

        else
        {
            // Same request as above except the sixth argument is false, used for every scene other
            // than arena and inventory.
            GameManager.getInstance().apiHandler.Getcombolist(true, "0", String.Empty, "100", "false", false, false, (isSuccess, packsList) => {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (this != null)
                    {
                        if (isSuccess)
                        {
                            SetData(packsList, _drivenFrom, _sceneHandler, xpPanel);
                            gameObject.SetActive(true);
                            gameObject.GetComponent<frame8.ScrollRectItemsAdapter.GridExample.ArenaStorePack>().udapteData();
                            gameObject.GetComponent<frame8.ScrollRectItemsAdapter.GridExample.ArenaStorePack>().Refresh();
                        }
                    }
                    GameManager.getInstance().stopLoadingSpinner();
                });
            });
        }
    }

    /// <summary>
    /// While true, the close button does nothing.
    /// </summary>
    [HideInInspector] public bool _isBoxLoading = false;
    public void OnClosedButtonAction()
    {
        if (_isBoxLoading == true)
            return;
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        // Destroys the grandparent object, removing the whole container this view sits inside.
        Destroy(gameObject.transform.parent.parent.gameObject);
    }

    public void OnSelectCell(TableViewCell selectedCell, bool isCellSelected)
    {
        // There is no scene check here; a missing xpPanel skips the animation entirely.
        if (isCellSelected == true && xpPanel)
        {
            scoreUpdateHandler = GameManager.getInstance().dataHandler.StartHudAnimation(0f, 0f);
            scoreUpdateHandler.OnAnimationCompleted += OnAnimationFinished;
            xpPanel.SetActive(false);
        }
    }

    public bool CanSelectCell(TableViewCell selectedCell)
    {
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
            // Unsubscribes only from the handler saved at the last selection.
            scoreUpdateHandler.OnAnimationCompleted -= OnAnimationFinished;
        }
        if (xpPanel != null)
        {
            xpPanel.SetActive(true);
        }
    }
}
