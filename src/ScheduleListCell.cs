/*
 * Shows one contest week as a row with a coloured status label, and toggles a child list of
 * schedules while rotating an arrow to match.
 */
using UnityEngine;
using UnityEngine.UI;
using P31RestKit;
using DG.Tweening;

public class ScheduleListCell : TableViewCell
{

    public Text contestTitle, status;
    public ContestSchedule contentModel;
    public GameObject allSchedules;
    public Image arrowImage;
    public void SetScheduleData(ContestSchedule contentModel, int conNum)
    {
        this.contentModel = contentModel;
        status.text = contentModel.status;
        // The index is zero-based, so conNum 0 shows "# 1" after the localized week text; the
        // object is renamed to that same title.
        contestTitle.text = LocalizationManager.Instance.GetText("week") + " # " + (conNum+1);
        gameObject.name = contestTitle.text;

        // Only these three status strings get a colour; any other status keeps the label's current
        // colour.
        switch (status.text)
        {
            case "COMPLETED":
                status.color = new Color32(0, 255, 255, 255);
                break;

            case "RUNNING":
                status.color = new Color32(143, 201, 63, 255);
                break;

            case "SCHEDULED":
                status.color = new Color32(245, 187, 3, 255);
                break;
        }
    }

    public void showSchedules()
    {
        Vector3 arrowRotation = arrowImage.transform.rotation.eulerAngles;
        arrowRotation.z = 270;
        // The check runs before the toggle below: a hidden list turns the arrow to 270 degrees
        // over 0.2 seconds, a shown one turns it back to 0.
        if (!allSchedules.activeInHierarchy)
        {
            arrowImage.transform.DOLocalRotate(arrowRotation, 0.2f);
        }
        else
        {
            arrowRotation.z = 0;
            arrowImage.transform.DOLocalRotate(arrowRotation, 0.2f);
        }
        allSchedules.SetActive(!allSchedules.activeInHierarchy);

        // Rebuilds the parent's layout at once, so the list's new size takes effect in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(allSchedules.transform.parent.transform.GetComponent<RectTransform>());
    }
}
