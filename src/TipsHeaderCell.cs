/*
 * A header cell that shows its title in upper case and moves itself down 10 units once, at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipsHeaderCell : MonoBehaviour {

	public Text middletTitleText;
	public RectTransform rectTrans;

	void Start () {
		rectTrans.anchoredPosition = new Vector2 (rectTrans.anchoredPosition.x, rectTrans.anchoredPosition.y - 10f);
	}

	public void SetData(string title) {
		middletTitleText.text = title.ToUpper ();
	}
}
