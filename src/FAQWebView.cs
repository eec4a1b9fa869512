using UnityEngine;

public class FAQWebView : MonoBehaviour {

	public RectTransform faqTrans;
	public string url = "http://192.168.7.17:3000/faq";

	void Start () {
		// Loads the page and shows it at Start with no transition. The url can be overridden in
		// the Inspector.
		faqTrans.GetComponent<UniWebView>().Load(url);
		faqTrans.GetComponent<UniWebView>().Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
	}
}
