/*
 * Fetches the achievement list through the game manager's API handler and builds one achievement
 * cell from it. The constructor starts a fetch. SetSingleAchievementCell fetches again only when
 * the list is null or empty, then creates the cell prefab under the given parent and passes it to
 * the caller's callback. The cell shows the first achievement that has a rule that can be claimed
 * but is not yet achieved; failing that, the achievement with the highest rule percentage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[Serializable]
public class AchievementController {
    private GameManager gameManager;
    private int badgeCount;

    public List<AchievementCellData> achievementsList;
    public GameObject achiementCellObject;
    public Action<string, int> cellTapAction;

    /// <summary>
    /// Kept between calls, so when no rule is scanned it still holds the choice of an earlier call
    /// (null the first time).
    /// </summary>
    private AchievementCellData maxPercentageData;

    public AchievementController(GameManager gameManger) {
        this.gameManager = gameManger;
        // The field is already set here, so the null check in GetLatestAchievement keeps this
        // manager.
        GetLatestAchievement(this.gameManager);
    }

    public int BadgeCount {
        get {
            return badgeCount;
        }
    }

    public void GetLatestAchievement(GameManager gameManger) {
        // Only fills an unset field; once a manager is stored, a different argument is ignored.
        if (this.gameManager == null) {
            this.gameManager = gameManger;
        }
        gameManager.apiHandler.GetAchievementsList(true, (achivements) => {
            achievementsList = achivements;
            // A null response becomes an empty list, so later Count checks see zero instead of
            // failing.
            if (achievementsList == null) {
                achievementsList = new List<AchievementCellData>();
            }
        });
    }

    public void SetSingleAchievementCell(Transform parent , Action<GameObject> action) {
        // An empty response does not stop the flow: the callback still receives a freshly built
        // cell.
        if(achievementsList == null || achievementsList.Count == 0) {
            gameManager.apiHandler.GetAchievementsList(true, (achivements) => {
                achievementsList = achivements;
                if (achievementsList == null) {
                    achievementsList = new List<AchievementCellData>();
                }

                action(GetAchivementObject(parent));
            });
        } else {
            action(GetAchivementObject(parent));
        }
        
    }

    private GameObject GetAchivementObject(Transform parent) {
        GameObject achievementCellGameObject = GameObject.Instantiate(achiementCellObject, parent, false);
        if (achievementsList != null) {
            for (int i = 0; i < achievementsList.Count; i++) {
                List<AchievementSubCellData> ruleData = achievementsList[i].rules;
                int count = ruleData.Count;
                for (int j = 0; j < count; j++) {
                    // Achievements are scanned in list order and the first claimable, unachieved
                    // rule wins.
                    if (ruleData[j].can_claim && !ruleData[j].achieved) {
                        achievementCellGameObject.GetComponent<AchievementCell>().OnLoad(achievementsList[i],null);
                        return achievementCellGameObject;
                    }
                }
            }

        }

        float percentage = 0;
        for (int i = 0; i < achievementsList.Count; i++) {
            AchievementCellData achievementData = achievementsList[i];
            List<AchievementSubCellData> ruleData = achievementData.rules;
            for (int j = 0; j < ruleData.Count; j++) {
                // Because the test is >= from 0, ties go to the later rule. For example, with rule
                // percentages 40 and 40, the second achievement is chosen.
                if (achievementData.GetPercentage(j) >= percentage) {
                    percentage = achievementData.GetPercentage(j);
                    maxPercentageData = achievementData;
                }
            }
        }

        achievementCellGameObject.GetComponent<AchievementCell>().OnLoad(maxPercentageData, null);
        return achievementCellGameObject;
    }
}
