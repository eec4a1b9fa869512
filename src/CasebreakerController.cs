/*
 * Hosts the case-breaker screen: a row of toggles, each paired by index with a view in tabViews.
 * Start reads the scene's loadTab and deep-link data, routes event or brand ids to the matching
 * tab views, selects the tab, and loads the team list that GetTeamName searches. MoveSelection and
 * OnToggleAction switch the shown tab view and track it in previousSelectedTabView, while the
 * subview callbacks hide and restore that view. Tab changes also fire page and activity analytics
 * for each tab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CasebreakerController : PaniniBase
{
	public List<Toggle> tabs;

	public List<GameObject> tabViews;

	public RectTransform tabSelectionTrans;

	private VIPManager vipManager;

	public int currentTab;

	private GameObject previousSelectedTabView;

	private GameManager gameManager;

	private Others deepLinkData;

	private List<TeamDetailsModel> teamsList = new List<TeamDetailsModel>();

	protected override void Start()
	{
		DOTween.Init();
		base.Start();
		SceneController.SceneData data = GameManager.getInstance().sceneController.Data;
		bool flag = false;
		UINavigationController.topPanel.titleText.text = LocalizationManager.Instance.GetText("casebreaker").ToUpper();
		if (data != null && data.data != null)
		{
			flag = true;
			if (data.data.ContainsKey("loadTab"))
			{
				// This is an unboxing cast, so the stored value must be a boxed int or it throws
				// InvalidCastException.
				currentTab = (int)data.data["loadTab"];
			}
			if (data.data.ContainsKey("Data"))
			{
				deepLinkData = (Others)data.data["Data"];
			}
		}
		if (flag)
		{
			if (deepLinkData != null)
			{
				// An Active link hands the brand id to the first tab's brand list. If an event id
				// is present too, opening ActiveSubPanel with both ids is queued on the
				// main-thread dispatcher. Live and completed links only pass the event id to the
				// current tab's view.
				if (deepLinkData.t == "case_breaker_active")
				{
					if (!string.IsNullOrEmpty(deepLinkData.bId))
					{
						tabViews[0].GetComponentInChildren<CaseBreakerBrandScrollView>().deepLinkBrandName = deepLinkData.bId;
						if (!string.IsNullOrEmpty(deepLinkData.pId))
						{
							UnityMainThreadDispatcher.Instance().Enqueue(delegate
							{
								GameObject gameObject = UIManager.Instance.CreateSubScreen("Prefabs/CaseBreaker/ActiveSubPanel");
								gameObject.GetComponentInChildren<CaseBreakerView>().brandState = deepLinkData.bId;
								gameObject.GetComponentInChildren<CaseBreakerView>().deepLinkEventId = deepLinkData.pId;
							});
						}
					}
				}
				else if (deepLinkData.t == "case_breaker_live" || deepLinkData.t == "case_breaker_completed")
				{
					if (!string.IsNullOrEmpty(deepLinkData.pId))
					{
						tabViews[currentTab].GetComponentInChildren<CaseBreakerView>().deepLinkEventId = deepLinkData.pId;
					}
				}
			}
			SelectTab(currentTab);
		}
		else
		{
			SelectTab(currentTab);
		}
		if (UINavigationController != null)
		{
			ChangeTitleText(currentTab);
			UINavigationController.topPanel.titleText.gameObject.SetActive(true);
			UINavigationController.topPanel.searchInputField.gameObject.SetActive(false);
			UINavigationController.topPanel.go_TextScroll.SetActive(false);
			SceneHandler.OnSceneLoaded();
		}
		// The team list is read through FileEncryptor from the configured path, parsed as JSON,
		// and filtered to the entries that do not have hideInOb set.
		string path = FileEncryptor.Read(AppConfig.Instance.TeamsInfoPath);
		TeamsZipModel teamsZipModel = JsonUtility.FromJson<TeamsZipModel>(path);
		teamsList = teamsZipModel.list.FindAll((TeamDetailsModel obj) => !obj.hideInOb);
	}

	private void OnEnable()
	{
		vipManager = GameManager.getInstance().vipManager;
		// The VIP callback is hooked only while this screen is enabled and cleared on disable, so
		// VIP changes reach ConvertToVIP only while the screen is enabled.
		vipManager.buttonVIPUpdate = buttonVIPUpdate;
	}

	private void OnDisable()
	{
		if (vipManager != null)
		{
			vipManager.buttonVIPUpdate = null;
		}
	}

	private void buttonVIPUpdate()
	{
		ConvertToVIP(vipManager.isUserVIPEnabled, alert: true);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	/// <summary>
	/// An index past the end only logs an error, and a negative index throws. Turning a toggle on
	/// raises its value-changed event; a toggle that is already on is left alone, and the analytics
	/// still fire.
	/// </summary>
	private void SelectTab(int index)
	{
		if (index >= tabs.Count)
		{
			UnityEngine.Debug.LogError("Tab intended to check does not exit");
		}
		else
		{
			if (!tabs[index].isOn)
			{
				tabs[index].isOn = true;
			}
			ChangeTitleText(index);
		}
	}

	public void Initialize(int index)
	{
		currentTab = index;
	}

	public void Initialize(int index, string friend_id, List<Card> proposedCards = null, List<Card> preperedCards = null)
	{
		currentTab = index;
	}

	/// <summary>
	/// Hides the view that was shown before and remembers obj as the current view. Passing the
	/// current view itself just hides it, which is what OnAddSubView does.
	/// </summary>
	private void OnToggleAction(GameObject obj)
	{
		if (previousSelectedTabView != null)
		{
			previousSelectedTabView.SetActive(false);
		}
		previousSelectedTabView = obj;
	}

	/// <summary>
	/// A toggle that is not in tabs gives index -1 and throws. The view switch and the 0.2 s slide
	/// of the selection marker run only when the toggle is on and its view is not already active.
	/// While subviews are open, the switch also needs a prior view and then dismisses those
	/// subviews. setEvents and the analytics run on every call.
	/// </summary>
	public void MoveSelection(Toggle obj)
	{
		GameObject gameObject = tabViews[tabs.IndexOf(obj)];
		GameManager.getInstance().soundManager.PlaySound(ESoundEffect.generic_tab_2);
		if (gameObject != null)
		{
			if (obj.isOn && !gameObject.activeSelf)
			{
				currentTab = tabs.IndexOf(obj);
				if (UIManager.Instance.GetSubViewCount() > 0)
				{
					if (previousSelectedTabView != null)
					{
						gameObject.gameObject.SetActive(value: true);
						OnToggleAction(gameObject);
						UIManager.Instance.DismissAllSubviews();
						DOTween.Init();
						tabSelectionTrans.DOAnchorPosX(obj.transform.localPosition.x, 0.2f);
					}
				}
				else
				{
					gameObject.gameObject.SetActive(value: true);
					OnToggleAction(gameObject);
					DOTween.Init();
					tabSelectionTrans.DOAnchorPosX(obj.transform.localPosition.x, 0.2f);
				}
			}
			setEvents();
			ChangeTitleText(currentTab);
		}
	}

	/// <summary>
	/// Waits 0.2 s before stopping the loading spinner.
	/// </summary>
	private IEnumerator wait2Seconds()
	{
		yield return new WaitForSeconds(0.2f);
		GameManager.getInstance().stopLoadingSpinner();
	}

	public void ViewDidLoad(object data)
	{
	}

	public void ViewDidReload(object data)
	{
	}

	public override void OnViewDidReload(Hashtable table)
	{
		base.OnViewDidReload(table);
		UINavigationController.topPanel.titleText.gameObject.SetActive(true);
	}

	/// <summary>
	/// A non-null payload returns to the first tab; otherwise the current tab's toggle is run
	/// through MoveSelection again to restore its view.
	/// </summary>
	public override void OnDismissedSubviews(object data)
	{
		base.OnDismissedSubviews(data);
		if (data != null)
		{
			SelectTab(0);
		}
		else
		{
			MoveSelection(tabs[currentTab]);
		}
	}

	/// <summary>
	/// While a subview is shown, this hides the first child and the current tab view.
	/// previousSelectedTabView still points at that view, so OnRemoveLastSubView can turn it back
	/// on.
	/// </summary>
	public override void OnAddSubView()
	{
		base.OnAddSubView();
		base.transform.GetChild(0).gameObject.SetActive(value: false);
		OnToggleAction(previousSelectedTabView);
	}

	public override void OnRemoveLastSubView()
	{
		base.OnRemoveLastSubView();
		if (previousSelectedTabView != null)
		{
			previousSelectedTabView.SetActive(value: true);
		}
		base.transform.GetChild(0).gameObject.SetActive(value: true);
		UINavigationController.topPanel.titleText.gameObject.SetActive(value: true);
		UINavigationController.topPanel.searchInputField.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// A linear search on the string form of each id. It returns null before Start has loaded the
	/// teams or when no entry matches.
	/// </summary>
	public string GetTeamName(string id)
	{
		for (int i = 0; i < teamsList.Count; i++)
		{
			if (teamsList[i].id.ToString() == id)
			{
				return teamsList[i].FullTeamName;
			}
		}
		return null;
	}

	/// <summary>
	/// Only fires page and activity analytics for tabs 0 to 3; other indexes do nothing, and no
	/// title text is touched.
	/// </summary>
	private void ChangeTitleText(int index)
	{
		switch (index)
		{
		case 0:
			AnalyticsManager.FirePage("CaseBreakerActiveBrands");
			AnalyticsManager.FireActivity("CaseBreakerActiveBrands");
			break;
		case 1:
			AnalyticsManager.FirePage("CaseBreakerWatch");
			AnalyticsManager.FireActivity("CaseBreakerWatch");
			break;
		case 2:
			AnalyticsManager.FirePage("CaseBreakerMyBreakers");
			AnalyticsManager.FireActivity("CaseBreakerMyBreakers");
			break;
		case 3:
			AnalyticsManager.FirePage("CaseBreakerHelp");
			AnalyticsManager.FireActivity("CaseBreakerHelp");
			break;
		}
	}

	public void setEvents()
	{
	}
}
