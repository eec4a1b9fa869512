/*
 * Shows a week's name in a picker and highlights whichever cell a 2D collider enters, recording
 * that cell as GameManager's current week.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeekSelectionCell : TableViewCell {

	public Text yearText;
	public ContestWeeks weekScroll;
	private Color textColor;

	public void SetData(week schedule)
	{
		gameObject.name = schedule.Scheduleweek.ToString();
		yearText.text = schedule.contest_name;
		yearText.GetComponent<Text>().resizeTextMaxSize = 65;
		// Keeps the text's colour but sets alpha to 0.6, dimming the week as unselected.
		textColor = yearText.GetComponent<Text>().color;
		textColor.a = 0.6f;
		yearText.GetComponent<Text>().color = textColor;
		yearText.GetComponent<Text>().fontStyle = FontStyle.Normal;
	}

	void OnEnable () {
		// Restores the highlight when the cell that is already the current week is shown again.
		if(GameManager.getInstance().currentWeek == gameObject){
			yearText.GetComponent<Text>().color = new Color32(224,214,172,255);
            yearText.GetComponent<Text>().resizeTextMaxSize = 70;
		}
	}

	void OnTriggerEnter2D(Collider2D coll) {
		// Only a change of current week writes the highlight: an opaque colour and a max size of
		// 70.
		if(GameManager.getInstance().currentWeek != gameObject){
			GameManager.getInstance().currentWeek = gameObject;
			yearText.GetComponent<Text>().color = new Color32(224,214,172,255);
            yearText.GetComponent<Text>().resizeTextMaxSize = 70;
		}
    }

	void OnTriggerExit2D(Collider2D coll) {
			yearText.GetComponent<Text>().resizeTextMaxSize = 50;
			// Alpha is set on whatever colour the text has now, so a highlighted (224,214,172)
			// stays that colour at 0.6; the current week itself is not changed.
			textColor = yearText.GetComponent<Text>().color;
			textColor.a = 0.6f;
			yearText.GetComponent<Text>().color = textColor;
			yearText.GetComponent<Text>().fontStyle = FontStyle.Normal;
    }
}
