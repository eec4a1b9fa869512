/*
 * Runs a tabbed pack store screen whose toggles pair by index with views in tabViews: picking a
 * tab hides the last shown view, shows its own and slides a glow marker under it. While enabled it
 * takes VIP updates and shows a pack count badge, and a buy tap swaps the screen for a battle
 * object given earlier through SetData.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PackwarStoreView : PaniniBase {
	public List<GameObject> tabViews;
	public List<Toggle> tabs;
	public int currentTab;
	public RectTransform glowTrans;
	public string _drivenFrom;
	public int badgeCount;
	public GameObject badge;
	public Text badgeText;
	private GameObject previousSelectedTabView;
	private VIPManager vipManager;
	private GameObject battle;
	public SceneHandler _sceneHandler;
	protected override void Start () {
		base.Start();
		_sceneHandler = SceneHandler;
		SelectTab(currentTab);
	}

	void OnEnable() {
		vipManager = GameManager.getInstance().vipManager;
		vipManager.buttonVIPUpdate = buttonVIPUpdate;
		SetBadge(GameManager.getInstance().battlePackCount);
	}

	private void buttonVIPUpdate() {
		ConvertToVIP(vipManager.isUserVIPEnabled,
		             true);
	}

	void OnDisable() {
		if (vipManager != null) {
			vipManager.buttonVIPUpdate = null;
		}

		if (badge != null) {
			badge.SetActive(false);
		}
	}

	private void SelectTab(int index) {
		if (index >= tabs.Count)
			return;

		// Only sets isOn when it is off, so an already selected tab raises no change event.
		if (!tabs[index].isOn) {
			tabs[index].isOn = true;
		}
	}

	public void OnTabAction(Toggle obj) {
		GameManager.getInstance().soundManager.PlaySound(ESoundEffect.generic_tab_2);
		// During the pack battle tutorial, tab changes are blocked and the store's scroll view is
		// frozen.
		if (CardsBattle.instance!=null && CardsBattle.instance.tutorial.ShowTutorialPackBattle())
		{
			transform.Find("Store_TB").GetComponent<ScrollRect>().enabled = false;
			return;
		}

		var view = tabViews[tabs.IndexOf(obj)];
		// currentTab moves only when this toggle is turning on over a view that is still hidden.
		if (obj.isOn && !view.activeSelf) {
			currentTab = tabs.IndexOf(obj);
		}

		SwitchTab(currentTab);
		view.gameObject.SetActive(true);
		glowTrans.DOAnchorPosX(obj.transform.localPosition.x,0.2f);
	}

	public void SwitchTab(int currentTab)
	{
		if (previousSelectedTabView != null)
		{
			previousSelectedTabView.SetActive(false);
		}
		previousSelectedTabView = tabViews[currentTab];
		tabViews[currentTab].gameObject.SetActive(true);
	}

	public void SetData(GameObject _battle)
	{
		battle = _battle;
	}

	public void OnBuyTapAction()
	{
		battle.SetActive(true);
		gameObject.SetActive(false);
	}

	public void SetBadge(int _badgeCount)
	{
		// Counts of zero or less leave the badge and badgeCount as they were.
		if (_badgeCount > 0)
		{
			badgeCount = _badgeCount;
			badge.SetActive(true);
			badgeText.text = badgeCount.ToString();
		}
	}
}
