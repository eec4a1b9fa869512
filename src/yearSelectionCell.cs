/*
 * Styles one year cell in a scrolling list. SetData fills the cell dimmed, and 2D trigger events
 * either make it GameManager's current year with highlighted, larger text or dim it again on exit.
 * OnEnable reapplies the highlight to the current cell when it is shown again.
 */
using UnityEngine;
using UnityEngine.UI;

public class yearSelectionCell : TableViewCell
{
    public Text yearText;
    public ScheduleYearManager yearScroll;
    Color textColor;
    public void SetData(int schedule, int index)
    {
        gameObject.name = index.ToString();
        yearText.text = schedule.ToString();
        yearText.GetComponent<Text>().resizeTextMaxSize = 65;
        textColor = yearText.GetComponent<Text>().color;
        textColor.a = 0.6f;
        yearText.GetComponent<Text>().color = textColor;
        yearText.GetComponent<Text>().fontStyle = FontStyle.Normal;
    }

void OnEnable()
    {
        if (GameManager.getInstance().currentYear == this.gameObject)
        {
            yearText.GetComponent<Text>().color = new Color32(224, 214, 172, 255);
            yearText.GetComponent<Text>().resizeTextMaxSize = 70;
        }
    }
    void OnTriggerEnter2D(Collider2D coll)
    {

        if (GameManager.getInstance().currentYear != this.gameObject)
        {
            GameManager.getInstance().currentYear = this.gameObject;
            yearText.GetComponent<Text>().color = new Color32(224, 214, 172, 255);
            yearText.GetComponent<Text>().resizeTextMaxSize = 70;
        }
    }
    /// <summary>
    /// On exit the cell keeps its current RGB and only drops alpha to 0.6. The maximum size becomes
    /// 50, where SetData uses 65, and currentYear stays pointing at this cell.
    /// </summary>
    void OnTriggerExit2D(Collider2D coll)
    {
        yearText.GetComponent<Text>().resizeTextMaxSize = 50;
        textColor = yearText.GetComponent<Text>().color;
        textColor.a = 0.6f;
        yearText.GetComponent<Text>().color = textColor;
        yearText.GetComponent<Text>().fontStyle = FontStyle.Normal;
    }
}
