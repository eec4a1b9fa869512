/*
 * Runs a tabbed tutorial panel whose tab views sit side by side in one strip, tabViewWidth apart.
 * Start turns on the toggle for currentTab. Choosing a tab slides the strip with LerpWithSpeed to
 * that view's offset, and once the slide ends it hides the view shown before. Initialize sets the
 * starting view and tab so the first slide knows which view to hide. SetData places and sizes the
 * scroll view.
 */
using DG.Tweening;
using P31RestKit;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialPanelView : BaseView
{
    #region Initialization

    #endregion

    #region Public properties
    public int tabViewWidth;
    public RectTransform tabViewPanel;
    public List<Toggle> tabs;
    public List<GameObject> tabViews;
    public RectTransform tabSelectionTrans;
    public RectTransform buttonImageTrans;
    public RectTransform scrollViewTrans;
    public int currentTab;
    GameObject previousSelectedTabView;

    #endregion

    #region Private Properties

    #endregion

    #region Private Functions

    #endregion

    #region Public Functions
    /// <summary>
    /// Uses the rect's x and y as the anchored position, and its width and height as the size
    /// delta.
    /// </summary>
    public void SetData(Rect viewRect)
    {
        scrollViewTrans.anchoredPosition = new Vector2(viewRect.x, viewRect.y);
        scrollViewTrans.sizeDelta = new Vector2(viewRect.width, viewRect.height);
    }

    public void OnToggleAction(Toggle obj)
    {
        if (obj.isOn)
        {
            obj.gameObject.SetActive(true);
        }
    }

    protected override void Start()
    {
        base.Start();
        SelectTab(currentTab);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    #region - UI Action Methods
    /// <summary>
    /// Indexes at or past the tab count are ignored. A toggle that is already on is not set again,
    /// so its value does not change.
    /// </summary>
    public void SelectTab(int index)
    {
        if (index >= tabs.Count)
        {
            return;
        }

        if (!tabs[index].isOn)
        {
            tabs[index].isOn = true;
        }
    }

    /// <summary>
    /// Call this before the first slide. Otherwise previousSelectedTabView is null, and the first
    /// slide hides nothing.
    /// </summary>
    public void Initialize(int index)
	{
		previousSelectedTabView = tabViews[index];
		currentTab = index;
	}

	public void OnToggleAction(GameObject obj)
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        // Targets x = -tabViewWidth * currentTab, e.g. 720 wide on tab 2 gives -1440. currentTab
        // is set to the index of obj in tabViews. The old view is hidden only after the slide ends, so both views
        // show while it moves.
        int selectedIndex = tabViews.IndexOf(obj);
        if (selectedIndex >= 0)
        {
            currentTab = selectedIndex;
        }
        StartCoroutine(LerpWithSpeed(8f, tabViewWidth * currentTab * -1, () =>
        {
            if (previousSelectedTabView != null)
            {
                previousSelectedTabView.SetActive(false);
            }
            previousSelectedTabView = obj;
        }));
    }

    /// <summary>
    /// Each frame moves the strip by deltaTime × speed of the remaining gap. With speed 8 at 60 fps
    /// that is about 13% per frame, so the motion eases out. The loop stops once the strip is
    /// within 2 units of x, waits one frame, and then snaps to the offset for currentTab rather
    /// than to x. A tab change made during the slide therefore decides where it ends. The callback
    /// runs after the snap.
    /// </summary>
    private IEnumerator LerpWithSpeed(float speed, float x, Action action)
    {
        RectTransform panel = tabViewPanel;

        while (Mathf.Abs(panel.anchoredPosition.x - x) > 2.0f)
        {
            Vector2 position = panel.anchoredPosition;
            float newX = Mathf.Lerp(position.x, x, Time.deltaTime * speed);
            Vector2 newPosition = new Vector2(newX, panel.anchoredPosition.y);
            panel.anchoredPosition = newPosition;
            yield return null;
        }
        yield return null;
        Vector2 pos = tabViewPanel.anchoredPosition;
        tabViewPanel.anchoredPosition = new Vector2(tabViewWidth * currentTab * -1, pos.y);
        if (action != null)
        {
            action();
        }
    }
    #endregion
    #endregion
}
