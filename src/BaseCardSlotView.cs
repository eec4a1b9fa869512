/*
 * Holds a card list set by SetData, along with an isUser flag, an event id and logo names.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseCardSlotView : MonoBehaviour
{
	public bool isUser;
	public List<Card> items;
	public string event_id;
	public List<string> logos = new List<string> ();

	public void SetData (List<Card> cards)
	{
		items = cards;
	}
}
