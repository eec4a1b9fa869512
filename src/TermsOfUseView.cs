/*
 * Sizes the text's parent to half the text's size, one frame after Start, so the scroll area
 * matches the text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TermsOfUseView : MonoBehaviour {

    public RectTransform textTrans;
    public RectTransform textParentTrans;

	void Start () {
        StartCoroutine(SetContentSize());
	}

    IEnumerator SetContentSize() {
        // Waiting one frame lets the text's own size be laid out before it is read. For example, a
        // text of 800×2000 makes the parent 400×1000.
        yield return null;

        textParentTrans.sizeDelta = textTrans.sizeDelta / 2;
    }
}
