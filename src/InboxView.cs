/*
 * Switches the inbox screen between an alerts tab and a news feed tab, moving a glow marker and
 * the top panel title to match. Start picks the first tab from the scene data's loadTab entry, and
 * TapAction handles later taps. Both paths go through OnAlertAction and OnNewsFeedAction, which
 * toggle the two panels so only one is active.
 */
using UnityEngine;
using System;
public class InboxView : EldalixBase
{
    [SerializeField]
    public RectTransform content;
    [SerializeField]
    public RectTransform glowTrans;
    [SerializeField]
    public GameObject alerts;
    [SerializeField]
    public GameObject newsFeed;

    private TopPanel topPanel;
    /// <summary>
    /// Both glow targets keep the glow's starting y and sit at x = 293 for the news feed and x =
    /// -293 for alerts. They are computed once in Start.
    /// </summary>
    private Vector2 newsFeedGlowPos;
    private Vector2 alertsGlowPos;

    protected override void Awake()
	{
        base.Awake();	
	}

	protected override void Start ()
	{
        base.Start();
        AnalyticsManager.FirePage("INBOX");
		// The handler removes itself, so the NewsFeed activity is logged only on the first
		// finished transition.
		GameManager.getInstance().sceneController.OnSceneTransitionFinished += OnSceneTransitionFinished;
        newsFeedGlowPos = new Vector2(293, glowTrans.anchoredPosition.y);
        alertsGlowPos = new Vector2(-293, glowTrans.anchoredPosition.y);
        topPanel = UINavigationController.topPanel;
        topPanel.titleText.gameObject.SetActive(true);
        topPanel.titleText.text = LocalizationManager.Instance.GetText("NewsFeed").ToUpper();
		topPanel.go_TextScroll.SetActive (false);
		topPanel.searchInputField.gameObject.SetActive (false);
		alerts.SetActive (true);
		// Both tab controllers receive this view's SceneHandler before either tab is shown.
		alerts.GetComponent<NotificationTableView> ().SceneHandler = SceneHandler;
		newsFeed.GetComponent<NewsFeedViewController> ().SceneHandler = SceneHandler;
        int tabValue = 0;
        SceneController.SceneData sceneData = GameManager.getInstance().sceneController.Data;
        // The loadTab entry must hold a boxed int for the cast to work. A value of 1 opens the
        // news feed, and any other value or a missing entry opens alerts.
        if (sceneData != null && sceneData.data != null && sceneData.data.ContainsKey("loadTab"))
        {
            tabValue = (int)sceneData.data["loadTab"];
        }
		if (tabValue == 1) OnNewsFeedAction (); else OnAlertAction ();
		SceneHandler.OnSceneLoaded();

	}

	private void OnSceneTransitionFinished()
	{
		GameManager.getInstance().sceneController.OnSceneTransitionFinished -= OnSceneTransitionFinished;
		AnalyticsManager.FireActivity ("NewsFeed");
	}

	/// <summary>
	/// Index 0 selects alerts and index 1 the news feed, each logging its page; other values do
	/// nothing.
	/// </summary>
	public void TapAction (int index)
	{
		switch (index) {
		case 0:
			OnAlertAction ();
				AnalyticsManager.FirePage("INBOX");
			break;
		case 1:
				AnalyticsManager.FirePage("NEWS_FEED");
			OnNewsFeedAction ();
			break;
		}
	}

	#region Action methods

	private void OnAlertAction ()
	{
		GameManager.getInstance().soundManager.PlaySound(ESoundEffect.generic_tab_2);
        glowTrans.anchoredPosition = alertsGlowPos;
        topPanel.titleText.text = LocalizationManager.Instance.GetText("alerts").ToUpper();
		newsFeed.SetActive (false);
		alerts.SetActive (true);
	}

	private void OnNewsFeedAction ()
	{
		GameManager.getInstance().soundManager.PlaySound(ESoundEffect.generic_tab_2);
        glowTrans.anchoredPosition = newsFeedGlowPos;
        topPanel.titleText.text = LocalizationManager.Instance.GetText("NewsFeed").ToUpper();
        newsFeed.SetActive(true);
		alerts.SetActive (false);
	}

	#endregion
}
