/*
 * Builds the help screen in Awake from a HelpModel. There are three sections, in order: blitz
 * scoring, contest rewards and season rewards. Each section gets a header cell followed by one
 * BlitzScroringSystemCell per key under the main scroll content. Each cell gets the value at the
 * key's index as its data and the key as its title. The two reward sections pass true as the
 * reward flag, and the created cells are kept so Start can call SetScrollViewSize on each one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HelpView : MonoBehaviour
{
    #region Public Properties

	public HelpModel helpModel;
    
    [Header ("Hand Ref")]
	public GameObject blitzScroringSystemCellCacheObject;
	public GameObject tipsHeaderCellCacheObject;
	public Text descriptionText;
	public RectTransform mainScrollViewContent;

	#endregion

    #region Private Properties

	float contentHeight;
	List<BlitzScroringSystemCell> cells;

	#endregion

	void Awake()
	{
        // Start reads this list, and Unity runs Start after Awake, so the list is filled by the
        // time Start runs.
        cells = new List<BlitzScroringSystemCell>();

        GameObject go = Instantiate(tipsHeaderCellCacheObject, mainScrollViewContent, false);
        go.GetComponent<TipsHeaderCell>().SetData("BLITZ SCORING SYSTEM");

        // Each section's values are read at the same index as its keys, so values must be at least
        // as long as keys.
        int count = helpModel.blitzScroring.keys.Count;
        GameObject go2 = null;
        for (int i = 0; i < count; i++)
        { 
            go2 = Instantiate(blitzScroringSystemCellCacheObject, mainScrollViewContent.transform, false) as GameObject;
            BlitzScroringSystemCell cell = go2.GetComponent<BlitzScroringSystemCell>();
            cell.SetView(helpModel.blitzScroring.values[i], helpModel.blitzScroring.keys[i]);
            cells.Add(cell);
        }


        go = Instantiate(tipsHeaderCellCacheObject, mainScrollViewContent, false);
        go.GetComponent<TipsHeaderCell>().SetData("CONTEST REWARDS");

        count = helpModel.contestRewards.keys.Count;
        for (int i = 0; i < count; i++)
        {
            go2 = Instantiate(blitzScroringSystemCellCacheObject, mainScrollViewContent.transform, false) as GameObject;
            BlitzScroringSystemCell cell = go2.GetComponent<BlitzScroringSystemCell>();
            cell.SetView(helpModel.contestRewards.values[i], helpModel.contestRewards.keys[i], true);
            cells.Add(cell);
        }


        go = Instantiate(tipsHeaderCellCacheObject, mainScrollViewContent, false);
        go.GetComponent<TipsHeaderCell>().SetData("SEASON REWARDS");

        count = helpModel.seasonRewards.keys.Count;
        for (int i = 0; i < count; i++)
        {
            go2 = Instantiate(blitzScroringSystemCellCacheObject, mainScrollViewContent.transform, false) as GameObject;
            BlitzScroringSystemCell cell = go2.GetComponent<BlitzScroringSystemCell>();
            cell.SetView(helpModel.seasonRewards.values[i], helpModel.seasonRewards.keys[i], true);
            cells.Add(cell);
        }

        StartCoroutine(ContentHeightSet());
    }

    IEnumerator ContentHeightSet()
    {
        yield return null;
        
	}

	void Start()
	{
        int count = cells.Count;

        for (int i = 0; i < count; i++)
        {
            cells[i].SetScrollViewSize();
        }
    }

	void SetContentHeight(float height)
	{
		// Heights add up across calls, for example 200 and then 150 sets the content height to
		// 350.
		contentHeight = contentHeight + height;

        mainScrollViewContent.sizeDelta = new Vector2(mainScrollViewContent.sizeDelta.x, contentHeight);
	}
}
