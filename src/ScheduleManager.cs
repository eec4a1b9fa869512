/*
 * Fills a schedule panel from one contest, showing its status in a colour chosen by status; only a
 * running contest shows the add button and saves its contest id.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScheduleManager : MonoBehaviour {

    public GameObject scheduleListObject;

    public Text status;

    public Button addButton;

    public GameObject schedulePanel;

    public void SetScheduleData(ContestSchedule contentModel)
    {
        schedulePanel.SetActive(true);
        // Hidden first, so every status except RUNNING leaves it off.
        addButton.gameObject.SetActive(false);
        status.text = contentModel.status;

        switch (status.text)
        {
            case "COMPLETED":
                status.color = new Color32(206, 193, 138, 255);
                break;

            case "RUNNING":
                status.color = new Color32(143, 201, 63, 255);
                // Persisted under the "contest_id" PlayerPrefs key.
                PlayerPrefs.SetString("contest_id", contentModel.contest_id);
                addButton.gameObject.SetActive(true);

                break;

            case "SCHEDULED":
                status.color = new Color32(245, 187, 3, 255);
                break;

                    
        }

        return;
    }
}
