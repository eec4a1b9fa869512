/*
 * Fills the week strip: SetData stores the weeks and instantiates one cell per entry under the
 * ScrollRect content. Each cell gets its week through a leaderboard or schedule component,
 * depending on whether the leaderboard object is active.
 */
using UnityEngine;
using ContestTab;
using System.Collections.Generic;
using UnityEngine.UI;

public class ContestWeeks : MonoBehaviour {


	public List<week> items;
	public  GameObject weekObject;
	public ScrollRect scrollRect;

	public GameObject leaderBoard;

	/// <summary>
	/// scrollRect is fetched here, so SetData relies on the object having been enabled.
	/// </summary>
	void OnEnable () {
        scrollRect = GetComponent<ScrollRect>();
	}

	void OnDisable () {
	}

	void Start ()
	{
	}

	public void SetData(List<week> weeekList)
	{
		// An empty list leaves items and the strip unchanged.
		if (weeekList.Count > 0) {
			int count = weeekList.Count;
			items = weeekList; 
			for (int i = 0; i < count; i++) {
				addMatchGameobject (i);
			}
		}
	}

	void addMatchGameobject(int match)
	{
		GameObject weekObj = Instantiate (weekObject) as GameObject;
		week m_week = items [match];
		if (leaderBoard.activeInHierarchy) {
				weekObj.GetComponent<LeaderBoardWeekSelection> ().SetData (m_week);
		} else {
			weekObj.GetComponent<WeekSelectionCell>().SetData(m_week);
		}
		weekObj.transform.SetParent (scrollRect.content,false);
		weekObj.transform.localScale = Vector3.one;
		weekObj.gameObject.SetActive (true);
	}

}
