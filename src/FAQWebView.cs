/*
 * Loads the page into the UniWebView at Start, using the inspector url or, when that is null or
 * empty, the configured FAQ address, then shows it.
 */
using UnityEngine;

public class FAQWebView : MonoBehaviour {

	public RectTransform faqTrans;
	public string url;

	void Start () {
		faqTrans.GetComponent<UniWebView>().Load(string.IsNullOrEmpty(url) ? AppConfig.Instance.faqURL : url);
		faqTrans.GetComponent<UniWebView>().Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
	}
}
