/*
 * At Start, clones the cell prefab under content once per entry in items, in list order, and hands
 * each clone its model.
 */
using System.Collections.Generic;
using UnityEngine;

public class FAQTableView : MonoBehaviour {

	[Header ("Hand Refs")]
	public RectTransform content;
	public GameObject FAQcellObjectCache;
	public List<FAQDataModel> items;

	void Start () {
		CreateFAQCells ();
	}

	public void CreateFAQCells() {
		GameObject go = null;
		for (int i = 0, n = items.Count; i < n; i++) {
			// Passing false keeps the prefab's local layout relative to content.
			go = Instantiate (FAQcellObjectCache, content.transform, false);
			go.GetComponent<FAQCellItem> ().Load (items [i]);
		}
	}
}
