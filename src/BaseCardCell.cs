/*
 * A table cell that shows how many copies of a card there are and, when tapped, opens an enlarged
 * card panel on the current view's top canvas, setting the card's haveIt from the isUser flag
 * given at Load.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BaseCardCell : TableViewCell
{
	public GameObject countPanel;
	public Text countText;
	public Text teamName;
	private bool isUser;
	public bool isButtonPressed;
	private int teamId;
	private Card card;

	void Start ()
	{
	}

	void OnEnable ()
	{
	}

	void OnDisable ()
	{	
		card = null;
	}

	/// <summary>
	/// The index argument is not used; the count badge shows only when card_count is above 1, so a
	/// single card shows no number.
	/// </summary>
	public void Load (int index, bool _isUser, Card _card)
	{
		card = _card;
		isUser = _isUser;
		if (card.card_count > 1) {
			countPanel.SetActive (true);
			countText.text = card.card_count.ToString ();
		} else {
			countPanel.SetActive (false);
		}
	}

	public void OnCardTapAction ()
	{
		GameManager.getInstance ().soundManager.PlaySound (ESoundEffect.trade_card_select);
		GameObject albumCardPanel = (GameObject)Instantiate (Resources.Load ("Prefabs/Album/AlbumCardPanel"));
		albumCardPanel.transform.SetParent (UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform, false);
		BigCardView view = albumCardPanel.GetComponent<BigCardView> ();
		card.haveIt = isUser;
		view.SetData (card, !isUser, true, null, false);
	}
}
