/*
 * Runs the daily bonus panel. SetView either counts down to the next claim, hiding the claim
 * button and scheduling a local notification, or shows the button when a claim is open. A tap
 * sends the claim through GameManager, and the callback credits coins, logs analytics, rebuilds
 * the view and opens the DailyBonusPopUp. After a tap the button stays non-interactable for five
 * seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardData : MonoBehaviour {

	public Text timerText;
	public Text availableText;
	public GameObject claimButton;

	int hours;
	int minutes;
	int seconds;

	GameObject dailyBonusobject;


	/// <summary>
	/// Holds the last status shown or received; EnableClamButton reads it to decide whether to
	/// restore the claim view.
	/// </summary>
	DailyRewardsStatus calculation;
	GameManager gameManager;

	void Start () {
		gameManager = GameManager.getInstance();
		if (gameManager.dailyRewardStatus != null)
		{
			SetView(gameManager.dailyRewardStatus);
		}
	}

	public void SetView(DailyRewardsStatus status)
	{
		calculation = status;

		if (!calculation.isClaimOn)
		{
			hours = calculation.remainingTime.h;
			minutes = calculation.remainingTime.m;
			seconds = calculation.remainingTime.s;
			timerText.text = String.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);
			timerText.gameObject.SetActive(true);
			// Cancelling first keeps a single repeating call; two calls would each decrement,
			// running the clock at double speed.
			if (IsInvoking("countDown"))
				CancelInvoke("countDown");
			InvokeRepeating("countDown", 0f, 1f);
			claimButton.SetActive(false);
			availableText.text = LocalizationManager.Instance.GetText("AvailableSoon");
			//Calcualte  seconds in h,m,s and set notification
			float time = calculation.remainingTime.h * 60 * 60 + calculation.remainingTime.m * 60 + calculation.remainingTime.s;
			GameManager.getInstance().SetLocalNotificationForRewards(time);
		}
		else
		{
			claimButton.SetActive(true);
			timerText.gameObject.SetActive(false);
			availableText.text = LocalizationManager.Instance.GetText("AvailableNow!");
		}
	}
	// Button Action
	public void RewardsTapAction()
	{
		// The button is hidden before the interactable check, so a second tap within the five
		// seconds returns here with the button already hidden.
		claimButton.SetActive(false);
		if (!claimButton.GetComponent<Button>().interactable)
			return;
		claimButton.GetComponent<Button>().interactable = false;
		GameManager.getInstance().CallDailyBonusUpdateAPI((obj) => {
			hours = obj.remainingTime.h;
			minutes = obj.remainingTime.m;
			seconds = obj.remainingTime.s;
			timerText.text = String.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);
			calculation = obj;
			GameManager.getInstance().dataHandler.AddLocalUserScore(ScoreType.Coins,calculation.reward_value, true);
			
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			eventParams.Add("Amount", calculation.reward_value);
			AnalyticsManager.FireAnalyticsEvent("SpecialBounsClaim", eventParams);


			// The view is rebuilt from the status GameManager holds, while the popup below
			// receives the response itself.
			SetView(gameManager.dailyRewardStatus);
			// The popup is parented to the current view's top canvas and uses the same response
			// for its coin amount and countdown.
			GameObject dailyBonusobj = (GameObject)Instantiate(Resources.Load("Prefabs/DailyBonus/DailyBonusPopUp"), UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform) as GameObject;
			dailyBonusobj.GetComponent<DailyBonusData>().SetData(obj);


			
			eventParams = new Dictionary<string, object>();
			eventParams.Add("Amount", calculation.reward_value);
			eventParams.Add("Source", "DailyBonusRewards");
			AnalyticsManager.FireAnalyticsEvent("CoinsAcquisition", eventParams);

			float time = obj.remainingTime.h * 60 * 60 + obj.remainingTime.m * 60 + obj.remainingTime.s;
			//Calcualte  seconds in h,m,s and set notification
			GameManager.getInstance().SetLocalNotificationForRewards(time);



			return;
		});
		availableText.text = "Available soon!";
		timerText.gameObject.SetActive(true);
		GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);

		if (IsInvoking("countDown"))
			CancelInvoke("countDown");
		// Restarted here, when time remains, so the timer runs while the claim request is pending.
		if (hours > 0 || minutes > 0 || seconds > 0)
			InvokeRepeating("countDown", 0f, 1f);
		// EnableClamButton runs after five seconds whether or not the claim has been answered.
		Invoke("EnableClamButton", 5f);
		AnalyticsManager.FireActivity("claim");

		Dictionary<string, object> homeEventParams = new Dictionary<string, object>();
		homeEventParams.Add("Action", "Claim");
		AnalyticsManager.FireAnalyticsEvent("TapInHome", homeEventParams);
	}

	void OnApplicationFocus(bool hasfocus)
	{
		if (hasfocus)
		{
			// Uses the GameManager reference cached in Start.
			gameManager.CallDailyBonusRemainingTimeAPI();
		}
	}

	void EnableClamButton()
	{
		claimButton.GetComponent<Button>().interactable = true;
		// With no answer to the claim yet (a failed request gives none), the claim state comes back.
		if (calculation != null && calculation.isClaimOn)
			SetView(calculation);
	}
	public void countDown()
	{
		if (--seconds < 0)
		{
			if (minutes > 0)
			{
				minutes--;
				seconds = 59;
			}
			else
			{
				if (hours > 0)
				{
					hours--;
					minutes = 59;
					seconds = 59;
				}
			}
			// At zero the panel switches to the claim state on its own, without asking GameManager
			// for a new status.
			if (hours <= 0 && minutes <= 0 && seconds < 0)
			{
				CancelInvoke("countDown");
				timerText.gameObject.SetActive(false);
				availableText.text = LocalizationManager.Instance.GetText("AvailableNow!").ToUpper();
				claimButton.SetActive(true);
				GameManager.getInstance().SetLocalNotificationForRewards(-1);

			return;
			}

		}
		timerText.text = String.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);
	}
}
