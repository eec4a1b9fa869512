/*
 * Turns a list of years into cells under the scroll content, giving each cell its year and its
 * position in the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScheduleYearManager : MonoBehaviour
{
    [SerializeField] private TableView tableView;
    public List<int> items;
    public ScrollRect scrollRect;
    public GameObject yearObject;
    void OnEnable()
    {
        // Needs a ScrollRect on this same object, and SetData relies on this having run.
        scrollRect = GetComponent<ScrollRect>();
    }

    void OnDisable()
    {

    }

    void Start()
    {

    }

    public void SetData(List<int> yearsList)
    {
        // An empty list creates nothing and leaves items unchanged.
        if (yearsList.Count > 0)
        {
            int sizeofList = yearsList.Count;
            items = yearsList;
            for (int i = 0; i < sizeofList; i++)
            {
                addMatchGameobject(i);
            }
        }
    }

    void addMatchGameobject(int match)
    {
        GameObject newCity = Instantiate(yearObject) as GameObject;

        yearSelectionCell leaderCell = newCity.GetComponent<yearSelectionCell>();


        // The index is passed along with the year, so the second year in the list gets 1.
        leaderCell.SetData(items[match], match);


        newCity.transform.SetParent(scrollRect.content, false);
        newCity.transform.localScale = Vector3.one;
        newCity.gameObject.SetActive(true);
    }
}
