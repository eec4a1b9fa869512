/*
 * At Start, loads the inspector url, or the configured privacy policy address when url is null or
 * empty, into the UniWebView and shows it.
 */
using UnityEngine;

public class PrivacyPolicyView : MonoBehaviour {

	public RectTransform privacyPolicyTrans;
	public string url;

	void Start () {
		privacyPolicyTrans.GetComponent<UniWebView>().Load(string.IsNullOrEmpty(url) ? AppConfig.Instance.privacyPolicyURL : url);
		privacyPolicyTrans.GetComponent<UniWebView>().Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
	}
}
