/*
 * Holds one daily reward's remaining time, seconds, type, value and claim flag.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DailyRewardsStatus
{
	public RemainingHours remainingTime;

	public float TotalSeconds;

	public string reward_type;

	public int reward_value;

	public bool isClaimOn = true;
}
