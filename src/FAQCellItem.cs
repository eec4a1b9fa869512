/*
 * An expandable FAQ row. Load stores the model, and a coroutine writes the question and answer
 * texts, then sizes the row from the question's height. ButtonAction flips the answer's visibility
 * and the arrow sprite. A frame later, SetSize adds or removes the answer's height from the row's
 * preferred height.
 */
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class FAQCellItem : MonoBehaviour {

	[Header ("Hand Refs")]
	public ContentSizeFitter question_contentSizeFitter;
	public ContentSizeFitter answer_contentSizeFitter;
	public LayoutElement layoutElement;
	public Text questionText;
	public Text answerText;
	public RectTransform answer_rectTrans;
	public Image buttonImage;
	public Sprite onEnableSprite;
	public Sprite onDisableSprite;

	/// <summary>
	/// True while the answer is shown; it starts false, so the first tap expands the row.
	/// </summary>
	bool isButtonClicked;

	FAQDataModel model;

	public void Load(FAQDataModel item) {
		model = item;
		StartCoroutine(SetView());
	}

	public void ButtonAction() {
		if (!isButtonClicked) {
			isButtonClicked = true;
			answerText.gameObject.SetActive(true);
			buttonImage.sprite = onDisableSprite;
		}
		else {
			isButtonClicked = false;
			answerText.gameObject.SetActive(false);
			buttonImage.sprite = onEnableSprite;
		}
		StartCoroutine(SetSize(isButtonClicked));
	}

	IEnumerator SetView() {
		yield return null;
		questionText.text = model.question;
		answerText.text = model.answer;

		// The second frame wait lets the question text be re-laid out for its new content before
		// its height is read.
		yield return null;
		// For example, a question height of 80 gives a preferred height of 80/2 + 20 = 60.
		layoutElement.preferredHeight = (questionText.rectTransform.sizeDelta.y / 2) + 20 ;
	}

	IEnumerator SetSize(bool isClicked) {
		yield return null;
		if (isClicked) {
			// Places the answer directly under the question, at y = −(question height / 2).
			answer_rectTrans.anchoredPosition = new Vector3(answer_rectTrans.anchoredPosition.x ,  - (question_contentSizeFitter.GetComponent<RectTransform>().sizeDelta.y / 2));

			// Expanding and collapsing add and subtract the same amount. For example, an answer
			// height of 100 gives +60 then −60, so the row returns to its collapsed height as long
			// as the answer's size has not changed in between.
			layoutElement.preferredHeight +=  (answerText.rectTransform.sizeDelta.y / 2) + 10;
		} else {
			layoutElement.preferredHeight -=  (answerText.rectTransform.sizeDelta.y / 2) + 10;
		}
	}
}
