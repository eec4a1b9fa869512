/*
 * Drives a reward popup. Enabling it plays a claim sound half a second later. SetData shows the
 * coin amount and starts a once-a-second countdown from the received remaining time, and
 * SetCoversInfo can replace the description with counts of sleeves and hardcovers. The hours,
 * minutes and seconds fields are the countdown's only state, and countDown both changes and draws
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusData : MonoBehaviour {

	public Text TimerText;
	public Text DescriptionText;
	public Text CoinsText;

	int hours;
	int minutes;
	int seconds;


	public void OnEnable()
	{
		StartCoroutine(RewardSoundClip());
	}


	/// <summary>
	/// Runs as a coroutine so the sound can wait 0.5 seconds; Unity stops the coroutine if the
	/// object is disabled or destroyed first.
	/// </summary>
	private IEnumerator RewardSoundClip()
	{
		yield return new WaitForSeconds(0.5f);
		GameManager.getInstance().soundManager.PlaySound(ESoundEffect.claim_Reward);
	}

	/// <summary>
	/// When seconds fall below zero, a unit is borrowed from the next larger one, so 01:00:00
	/// becomes 00:59:59. At 00:00:00 the decrement leaves seconds at -1, and the check below ends
	/// the ticking.
	/// </summary>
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
			// Stops the repeating call once every unit is used up, before drawing a negative time.
			if (hours <= 0 && minutes <= 0 && seconds < 0)
			{
				CancelInvoke("countDown");
				return;
			}

		}
		TimerText.text = String.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);
	}

	public void SetData(DailyRewardsStatus status)
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null, so a
		// popup that is already destroyed ignores the data.
		if (this == null)
			return;

		CoinsText.text = status.reward_value.ToString();
		hours = status.remainingTime.h;
		minutes = status.remainingTime.m;
		seconds = status.remainingTime.s;

		// With no initial delay the first tick runs at once, so a received 00:02:00 is first drawn
		// as 00:01:59.
		InvokeRepeating("countDown", 0f, 1f);

		DescriptionText.text = LocalizationManager.Instance.GetText("MoreAvailableSoon");
	}
	/// <summary>
	/// When both counts are zero, DescriptionText keeps its current text. Otherwise each count is
	/// wrapped in a white rich-text color tag.
	/// </summary>
	public void SetCoversInfo(int baseCovers, int insertCovers)
	{
		// When both counts are positive, the sleeve key is always the singular one, and only 1 and
		// 1 select the singular hardcover key; for example, 2 and 3 give Sleeve with Hardcovers.
		if(baseCovers > 0 && insertCovers > 0)
		{
			if(baseCovers == 1 && insertCovers == 1)
			{
				DescriptionText.text = LocalizationManager.Instance.GetText("yougot").ToUpper() + " <color=#FFFFFFFF>" + baseCovers.ToString() + "</color> " + LocalizationManager.Instance.GetText("Sleeve").ToUpper() + " & <color=#FFFFFFFF>" + insertCovers + "</color> " + LocalizationManager.Instance.GetText("HardCover").ToUpper() + "";
			}
			else
			{
				DescriptionText.text = LocalizationManager.Instance.GetText("yougot").ToUpper() + " <color=#FFFFFFFF>" + baseCovers.ToString() + "</color> " + LocalizationManager.Instance.GetText("Sleeve").ToUpper() + " & <color=#FFFFFFFF>" + insertCovers + "</color> " + LocalizationManager.Instance.GetText("Hardcovers").ToUpper() + "";
			}
		}
		else if(baseCovers > 0)
		{
			if(baseCovers == 1)
			{
				DescriptionText.text = LocalizationManager.Instance.GetText("yougot").ToUpper() + " <color=#FFFFFFFF>" + baseCovers.ToString() + "</color>" + LocalizationManager.Instance.GetText("Sleeve").ToUpper();
			}
			else
			{

				DescriptionText.text = LocalizationManager.Instance.GetText("yougot").ToUpper() + " <color=#FFFFFFFF>" + baseCovers.ToString() + "</color>" + LocalizationManager.Instance.GetText("Sleeves").ToUpper();
			}
		}
		else if(insertCovers > 0)
		{
			if (insertCovers == 1)
			{
				DescriptionText.text = LocalizationManager.Instance.GetText("yougot").ToUpper() + " <color=#FFFFFFFF>" + insertCovers + "</color>" + LocalizationManager.Instance.GetText("HardCover").ToUpper();
			}
			else
			{
				DescriptionText.text = LocalizationManager.Instance.GetText("yougot").ToUpper() + " <color=#FFFFFFFF>" + insertCovers + "</color>" + LocalizationManager.Instance.GetText("Hardcovers").ToUpper();

			}
		}
	}
	public void PopUpButtonAction()
	{
		GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
		// Destroy takes effect at the end of the frame, so the lines after it still run.
		Destroy(gameObject);
		if (CardHunterController.Instance != null)
		{
			CardHunterController.Instance.canBlockTouches = false;
		}
	}

}
