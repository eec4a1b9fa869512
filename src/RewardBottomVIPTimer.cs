/*
 * Shows the VIP countdown as hh:mm:ss and subscribes to the VIP manager's update event only while
 * enabled. For example, 1, 5, 9 is shown as "01:05:09".
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RewardBottomVIPTimer : MonoBehaviour
{

	public Text timerText;
	private GameManager gameManager;

	private void Awake()
	{
		gameManager = GameManager.getInstance();
	}

	private void OnEnable()
	{
		gameManager.vipManager.OnVIPUpdate += UpdateTimerText;
	}

	private void OnDisable()
	{
		if (gameManager != null && gameManager.vipManager != null)
		{
			gameManager.vipManager.OnVIPUpdate -= UpdateTimerText;
		}
	}

	public void UpdateTimerText(int h, int m, int s)
	{
		timerText.text = String.Format("{0:D2}:{1:D2}:{2:D2}", h, m, s);
	}

}
