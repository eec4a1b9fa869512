// The game's card of the contest's card list: the draggable part of a ContestCardsTable cell, which
// holds the card that a drop on a field position places in the team.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds one eligible card of the list and shows its thumbnail and its player's name. Dragcard
/// reads item when the card is dropped on a field position.
/// </summary>
public class ContestCardData : MonoBehaviour
{
	public Image cardImage;
	public Text cardName;

	/// <summary>
	/// The card shown; null until the list fills the cell.
	/// </summary>
	[NonSerialized]
	public Card item;

	public void SetData(Card card)
	{
		item = card;
		cardName.text = card.Card_Full_Name;
		cardImage.sprite = null;
		if (string.IsNullOrEmpty(card.thmb_img))
		{
			return;
		}
		// Thumbnails are cached under Cards by the URL's file name, as the other card cells do. A
		// cell refilled with another card meanwhile ignores the old answer.
		GameManager.getInstance().DownloadFile(card.thmb_img, Application.temporaryCachePath + "/Cards", Path.GetFileName(card.thmb_img), QueuePriority.High, null, (Sprite sprite) =>
		{
			if (this != null && item == card && sprite != null)
			{
				cardImage.sprite = sprite;
			}
		});
	}
}
