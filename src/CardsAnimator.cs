/*
 * Shows the first index cards of a list and hides the rest; DisableObject hides the whole object.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardsAnimator : MonoBehaviour
{
	public List<GameObject> cards;

	/// <summary>
	/// An index of 0 hides every card, and 2 with five cards shows cards 0 and 1.
	/// </summary>
	public void EnableCards (int index)
	{
		int maxIndex = cards.Count;
		for (int i = 0; i < maxIndex; i++) {
			if (i < index) {
				cards [i].SetActive (true);
			} else {
				cards [i].SetActive (false);
			}
		}
	}

	public void DisableObject ()
	{
		gameObject.SetActive (false);
	}

}
