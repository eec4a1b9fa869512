/*
 * Builds one cell per match under a scroll view's content, copying a template object and handing
 * each copy its match and the contest status passed to SetData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ScheduleList : MonoBehaviour {

	public GameObject contestPanel;
	string status_contest = string.Empty;
    public GameObject schedulesPanel;
    public List<ContestSchedule> schedules;

    public List<ContestSchedule> allContests;
    public List<MatchDetail> items;
	public ScrollRect scrollRect;

	
	void OnEnable () {
		// The scroll rect is fetched here, so SetData needs this object to have been enabled
		// first.
		scrollRect = GetComponent<ScrollRect>();
	}

	void OnDisable () {

	}
	
	void Start () {

	}

    public void SetData(List<MatchDetail> matches, string status)
    {
		items = matches;
        status_contest = status;
        addMatches();
    }
	

	void addMatches()
	{
		for (int i = 0; i < items.Count; i++)
        {
              addMatchGameobject(schedulesPanel,i);
        }
	}

	void addMatchGameobject(GameObject gObj, int match)
    {
		GameObject newCity = Instantiate(gObj) as GameObject;
		MatchDetailCell	mat = newCity.GetComponent<MatchDetailCell>();
					
		mat.SetMatcheData(items[match], status_contest);
		// Passing false keeps the copy's local values instead of its world position, so it sits
		// inside the content; scale is then reset to one.
		newCity.transform.SetParent(scrollRect.content, false);
		newCity.transform.localScale = Vector3.one;
		newCity.gameObject.SetActive(true);
	}


}
