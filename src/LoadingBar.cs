// The launch screen's loading bar: each launch step reached adds its weight, the launch downloads
// move the bar within their own share, and OnComplete fires once the bar has filled to 100.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingBar : MonoBehaviour
{
	/// <summary>
	/// Filled to the shown progress, and its text shows it as a percentage.
	/// </summary>
	public Image fillImage;
	public Text progressText;

	/// <summary>
	/// Raised once, when the shown progress reaches 100.
	/// </summary>
	public Action OnComplete;

	/// <summary>
	/// The bar fills at this many percent a second, so a step shows as movement.
	/// </summary>
	const float FillSpeed = 200f;

	readonly HashSet<GameLoadingBarType> reachedSteps = new HashSet<GameLoadingBarType> ();
	int stepsProgress;
	int downloadsProgress;
	float shownProgress;
	bool isCompleted;

	/// <summary>
	/// The share of the bar each step brings: the start, the store and user details, and the
	/// launch downloads. The three make 100. Other steps add nothing.
	/// </summary>
	static int Weight (GameLoadingBarType type)
	{
		switch (type) {
		case GameLoadingBarType.SKOperationsInitialized:
			return 10;
		case GameLoadingBarType.SKOperationsFinished:
			return 30;
		case GameLoadingBarType.FirstLaunchAPICalls:
			return 60;
		default:
			return 0;
		}
	}

	/// <summary>
	/// A step counts once, however often it is reported. Reaching FirstLaunchAPICalls fills the
	/// downloads' whole share.
	/// </summary>
	public void UpdateProgressBar (GameLoadingBarType type)
	{
		if (!reachedSteps.Add (type)) {
			return;
		}
		stepsProgress += Weight (type);
		if (type == GameLoadingBarType.FirstLaunchAPICalls) {
			downloadsProgress = 0;
		}
	}

	/// <summary>
	/// One launch download (or banner image) finished: the bar moves by increment, but stays short
	/// of the downloads' share until FirstLaunchAPICalls is reached.
	/// </summary>
	public void UpdateProgressBar (int increment)
	{
		if (reachedSteps.Contains (GameLoadingBarType.FirstLaunchAPICalls)) {
			return;
		}
		downloadsProgress = Mathf.Clamp (downloadsProgress + increment, 0, Weight (GameLoadingBarType.FirstLaunchAPICalls) - 1);
	}

	void Update ()
	{
		int target = Mathf.Min (100, stepsProgress + downloadsProgress);
		shownProgress = Mathf.MoveTowards (shownProgress, target, FillSpeed * Time.deltaTime);

		if (fillImage != null) {
			fillImage.fillAmount = shownProgress / 100f;
		}
		if (progressText != null) {
			progressText.text = Mathf.FloorToInt (shownProgress) + "%";
		}

		if (!isCompleted && shownProgress >= 100f) {
			isCompleted = true;
			if (OnComplete != null) {
				OnComplete ();
			}
		}
	}
}
