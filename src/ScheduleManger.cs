/*
 * Adds one match cell per given match under a layout rect, then moves this object to the end of
 * its siblings and sets the layout's top and bottom padding.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScheduleManger : MonoBehaviour
{

    public GameObject Schedulecell;
    public RectTransform scheduleRect;

    List<MatchDetail> allMatches;

    public Button addButton;

    string contestStatus;

    public bool SetMatchesData(List<MatchDetail> matches, string conStatus)
    {
        allMatches = matches;
        contestStatus = conStatus;
        addMatches();
        RectTransform scollRTransform = gameObject.GetComponent<RectTransform>();
        // As the last sibling it is drawn above its siblings and placed last in any parent layout.
        scollRTransform.SetAsLastSibling();
        scheduleRect.GetComponent<VerticalLayoutGroup>().padding.top = 110;
        scheduleRect.GetComponent<VerticalLayoutGroup>().padding.bottom = 20;
        // Returns false on every call.
        return false;
    }



    void addMatches()
    {
        for (int i = 0; i < allMatches.Count; i++)
        {
                addMatchGameobject(Schedulecell, i);
        }
    }

    void addMatchGameobject(GameObject gObj, int match)
    {


        GameObject newCity = Instantiate(gObj) as GameObject;

        MatchDetailCell mat = newCity.GetComponent<MatchDetailCell>();

        mat.SetMatcheData(allMatches[match], contestStatus);

        // False keeps the copy's local values, so it sits in the layout rather than at its world
        // position; scale is then reset to one.
        newCity.transform.SetParent(scheduleRect, false);
        newCity.transform.localScale = Vector3.one;
        newCity.gameObject.SetActive(true);
    }
}
