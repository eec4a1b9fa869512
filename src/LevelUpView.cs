/*
 * Shows the level-up popup. It reads the current level, labels the previous level as completed,
 * and once that level's details arrive it logs the level change and fills three XP labels.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class LevelUpView : MonoBehaviour
{
    //Set in inspector
    public Text levelNo;
	public Text XP1;
	public Text XP2;
	public Text XP3;
    void Start()
    {
        int level = GameManager.getInstance().dataHandler.GetLatestUserDetails().score.level;
		GameManager.getInstance().soundManager.PlaySound(ESoundEffect.level_Up);
        // For a current level of 5, the label reads the localized Level text, then 4, then the
        // Completed text.
        levelNo.text = LocalizationManager.Instance.GetText("Level").ToUpper() + " " + (level - 1).ToString() + "  "+LocalizationManager.Instance.GetText("Completed");
		GameManager.getInstance().dataHandler.GetLevelDetails (level - 1, (LevelsDetail details) => {
			Dictionary<string,object> data = new Dictionary<string, object> ();
			data.Add ("CurrentLevel",level);
			data.Add ("PreviousLevel",level - 1);
			AnalyticsManager.FireAnalyticsEvent ("UserLevelChange",data);
			// XP3 is half of pts using integer division, and XP2 and XP1 are 75% and 25% of that
			// half, truncated. For example, pts 201 gives 100, 75 and 25.
			XP3.text = (details.pts / 2).ToString();
			XP2.text = ((int)(details.pts / 2 * 0.75f)).ToString();
			XP1.text = ((int)(details.pts / 2 * 0.25f)).ToString();
		});
    }

    /// <summary>
    /// Destroys the whole popup object, which ends this view.
    /// </summary>
    public void OnOkayAction()
    {
        Destroy(gameObject);
    }
}
