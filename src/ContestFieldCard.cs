// The game's field position of the contest's "my team" screen (quarter back, running backs, wide
// receivers, tight end, kicker, flex, defense): the slot that a card is dropped on.
using System;
using System.IO;
using frame8.ScrollRectItemsAdapter.GridExample;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One position of the user's contest team. An empty position shows its dataObject (the slot's
/// own content); a filled one shows the card's thumbnail in CardIcon instead. A card whose team's
/// game starts is locked: it can be neither replaced nor dragged off, and tapping the position
/// shows the card.
/// </summary>
public class ContestFieldCard : MonoBehaviour
{
	/// <summary>
	/// The placed card's thumbnail.
	/// </summary>
	public Image CardIcon;
	/// <summary>
	/// The highlight of the position chosen for the card list.
	/// </summary>
	public Image selec_Bg;
	/// <summary>
	/// The empty slot's content, hidden while a card fills the position.
	/// </summary>
	public GameObject dataObject;
	/// <summary>
	/// The lock mark of a locked card.
	/// </summary>
	public GameObject lockObject;
	public Text cardName;
	/// <summary>
	/// The card list that a card dragged off this position goes back to.
	/// </summary>
	public ContestCardsTable cardScroll;

	/// <summary>
	/// The card in this position; null while it is empty.
	/// </summary>
	[NonSerialized]
	public Card item;
	/// <summary>
	/// True while the card is locked.
	/// </summary>
	public bool isLocked_Status;
	/// <summary>
	/// True when the card comes from the user's saved team, false when the user placed it and has
	/// not saved it yet.
	/// </summary>
	public bool userTeamCard;

	/// <summary>
	/// Places card in this position and returns the card it held before (null if it was empty).
	/// lockCard locks it. With refreshLock the lock is taken afresh from lockCard, so an earlier
	/// lock is lifted when lockCard is false; without it an earlier lock stays. isUserTeamCard tells
	/// whether the card comes from the saved team; a card that the user places marks the team as
	/// changed until it is saved.
	/// </summary>
	public Card SetFieldCardData(Card card, bool lockCard, bool refreshLock, bool isUserTeamCard = false)
	{
		Card previous = item;
		item = card;
		userTeamCard = isUserTeamCard;
		if (!isUserTeamCard)
		{
			GameManager.getInstance().isTeamUpdated = true;
		}

		dataObject.SetActive(false);
		CardIcon.enabled = true;
		cardName.text = card.Card_Full_Name;
		LoadIcon(card);

		if (lockCard)
		{
			lockPlayerCard();
		}
		else
		{
			if (refreshLock)
			{
				isLocked_Status = false;
				lockObject.SetActive(false);
			}
			UpdateDragOut();
		}
		return previous;
	}

	/// <summary>
	/// Locks the card: it stays in the position until the contest's next team.
	/// </summary>
	public void lockPlayerCard()
	{
		isLocked_Status = true;
		lockObject.SetActive(true);
		UpdateDragOut();
	}

	/// <summary>
	/// Empties the position after its card went back to the list: the slot's own content shows
	/// again, and the team counts as changed.
	/// </summary>
	public void removeCardPutBack()
	{
		item = null;
		userTeamCard = false;
		isLocked_Status = false;
		lockObject.SetActive(false);
		CardIcon.sprite = null;
		CardIcon.enabled = false;
		cardName.text = string.Empty;
		dataObject.SetActive(true);
		GameManager.getInstance().isTeamUpdated = true;
		UpdateDragOut();
	}

	/// <summary>
	/// Shows the position's card in the big card view, with no trade or share actions.
	/// </summary>
	public void OnSelectCardInfo()
	{
		if (item == null)
		{
			return;
		}
		GameObject cardPanel = (GameObject)Instantiate(Resources.Load("Prefabs/Album/AlbumCardPanel"));
		cardPanel.transform.SetParent(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform, false);
		// The card is in the user's team, so it is the user's own.
		item.haveIt = true;
		cardPanel.GetComponent<BigCardView>().SetData(item, false, true);
	}

	/// <summary>
	/// Only a placed card that is not locked can be dragged off the position.
	/// </summary>
	void UpdateDragOut()
	{
		DragOutFoeldCard dragOut = GetComponentInChildren<DragOutFoeldCard>(true);
		if (dragOut != null)
		{
			dragOut.enabled = item != null && !isLocked_Status;
		}
	}

	/// <summary>
	/// Thumbnails are cached under Cards by the URL's file name, as the other card cells do. A
	/// position refilled meanwhile ignores the old answer.
	/// </summary>
	void LoadIcon(Card card)
	{
		CardIcon.sprite = null;
		if (string.IsNullOrEmpty(card.thmb_img))
		{
			return;
		}
		GameManager.getInstance().DownloadFile(card.thmb_img, Application.temporaryCachePath + "/Cards", Path.GetFileName(card.thmb_img), QueuePriority.High, null, (Sprite sprite) =>
		{
			if (this != null && item == card && sprite != null)
			{
				CardIcon.sprite = sprite;
			}
		});
	}
}
