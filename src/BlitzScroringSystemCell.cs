/*
 * Builds one titled section of key/value help rows and resizes itself to fit them. SetView stores
 * the data, creates a HelpCellView for each key, turns off its own ScrollRect and copies the
 * content height to its own height. A coroutine repeats that height copy one frame later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BlitzScroringSystemCell : MonoBehaviour
{
    #region Public Properties

    [Header ("Hand Refs")]
    public GameObject helpCellCacheObject;
    public RectTransform content;
    public GridLayoutGroup gridLayoutElement;

    [Header ("Input")]
    public HelpData model;
    public Text title;

    #endregion


    #region Private Properties

    private bool isRerward;

    #endregion


	public void SetView(HelpData scoringSystemInfo, string titleName, bool isReward = false)
	{
        isRerward = isReward;
        name = titleName;
        model = scoringSystemInfo;
        title.text = titleName;

        CreateHelpCell();
        GetComponent<ScrollRect>().enabled = false;
        // The content may not have grown for the new rows until layout runs, so SetScrollSize
        // repeats this step after a frame.
        GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, content.sizeDelta.y);
    }

    private void CreateHelpCell()
	{
        int count = model.keys.Count;

        GameObject go = null;

        for (int i = 0; i < count; i++)
        {
            go = Instantiate(helpCellCacheObject, content.transform, false) as GameObject;

            if (i < count)
            {
                // Keys and values are read by the same index, so values must hold at least as many
                // entries as keys.
                go.GetComponent<HelpCellView>().SetView(model.keys[i], model.values[i], false, isRerward);
            }
            else
            {
                go.GetComponent<HelpCellView>().SetView(model.keys[i], model.values[i], true, isRerward);
            }
        }

        StartCoroutine(SetScrollSize());

    }

    public void SetScrollViewSize()
    {
    }

    IEnumerator SetScrollSize()
    {
        // Waiting one frame lets the layout group resize the content before its height is read.
        yield return null;
        RectTransform rectTransform = transform as RectTransform;
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, content.sizeDelta.y);
    }
}
