/*
 * Shows the achievements screen: Start sets the top title and builds one AchievementCell per entry
 * of the controller's cached list, or shows noAchivementsObject when there are none. An empty
 * cache is fetched behind a spinner, and the cells are built once the reply runs on the main
 * thread. OnDestroy restores the MyStatus title.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AchievementsViewController : MonoBehaviour
{
    public RectTransform content;
    public GameObject cellObject;
    public ScrollRect scroll;
    public GameObject noAchivementsObject;

    private List<AchievementCellData> achivementsList;

    void Start()
    {
        AchievementController achievementController = GameManager.getInstance().achievementController;
        UIManager.Instance.CurrentView.SceneHandler.topPanel.titleText.text = LocalizationManager.Instance.GetText("Achievements").ToUpper();
        achivementsList = achievementController.achievementsList;
        if (achivementsList == null || achivementsList.Count == 0)
        {
            GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
            GameManager.getInstance().apiHandler.GetAchievementsList(true, (List<AchievementCellData> achivements) =>
            {
                // The reply is run on Unity's main thread through the dispatcher, because it
                // touches scene objects.
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    achievementController.achievementsList = achivements;
                    achivementsList = achievementController.achievementsList;
                    if (achievementController.achievementsList == null)
                    {
                        // The controller keeps an empty list rather than null, while the local
                        // field may stay null, which SetData treats as zero entries.
                        achievementController.achievementsList = new List<AchievementCellData>();
                    }
                    GameManager.getInstance().stopLoadingSpinner();
                    // The spinner stops even if this view was destroyed before the reply; only the
                    // cell building is skipped.
                    if (this == null) return;
                    SetData();
                });
            });
        }
        // This runs at once even while a fetch is pending, so the empty-state object shows until
        // the reply calls SetData again. The first pass created no cells, so none are doubled.
        SetData();
    }



    void OnDestroy()
    {
        if (UIManager.Instance != null)
            UIManager.Instance.CurrentView.SceneHandler.topPanel.titleText.text = LocalizationManager.Instance.GetText("MyStatus").ToUpper();
    }

    void SetData()
    {
        int count = achivementsList != null ? achivementsList.Count : 0;
        if (count > 0)
        {
            for (int i = 0; i < count; i++)
            {
                GameObject _cell = Instantiate(cellObject, content, false);
                _cell.GetComponent<AchievementCell>().OnLoad(achivementsList[i], scroll);
            }
            noAchivementsObject.SetActive(false);
        }
        else
        {
            noAchivementsObject.SetActive(true);
        }
    }
}
