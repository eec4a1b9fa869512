/*
 * Slides a horizontal panel of tab views so the selected tab is in view, with one Toggle per tab.
 * Start turns on the toggle for currentTab; OnToggleAction then animates the panel to that tab and
 * hides the view shown before.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

	public class TabViewController : BaseView
	{
		public RectTransform tabViewPanel;
		public int tabViewWidth;
		public List<Toggle> tabs;
		public List<GameObject> tabViews;
		public RectTransform tabSelectionTrans;
		public int currentTab;

		GameObject previousSelectedTabView;

		protected override void Start()
		{
			base.Start();
			SelectTab(currentTab);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void SelectTab(int index)
		{
            // An index at or past the tab count is ignored.
            if (index >= tabs.Count)
            {
                return;
            }

            if (!tabs[index].isOn)
			{
				tabs[index].isOn = true;
			}
		}

		public void Initialize(int index)
		{
			previousSelectedTabView = tabViews[index];
			currentTab = index;
		}

		public void OnToggleAction(GameObject obj)
		{
			GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
			// Targets -tabViewWidth × currentTab, so currentTab must already hold the new tab; for
			// example, width 720 and tab 2 give -1440.
			StartCoroutine(LerpWithSpeed(8, tabViewWidth * currentTab * (-1), () =>
			{
				if (previousSelectedTabView != null)
				{
					previousSelectedTabView.SetActive(false);
				}
				previousSelectedTabView = obj;
			}));
		}

		IEnumerator LerpWithSpeed(float speed, float x, Action action)
		{
			RectTransform panel = tabViewPanel;
			// Each frame closes the gap by a deltaTime × speed fraction of its size and stops
			// within 2 units. It then snaps to the exact target before running action.
			while (Mathf.Abs(panel.anchoredPosition.x - x) > 2)
			{
				Vector2 currentPosition = panel.anchoredPosition;
				float newX = Mathf.Lerp(currentPosition.x, x, Time.deltaTime * speed);
				Vector2 newPosition = new Vector2(newX, panel.anchoredPosition.y);
				panel.anchoredPosition = newPosition;

				yield return null;
			}
			yield return null;

			Vector2 pos = tabViewPanel.anchoredPosition;
			tabViewPanel.anchoredPosition = new Vector2(tabViewWidth * currentTab * (-1), pos.y);

			if (action != null)
				action();
		}
	}
