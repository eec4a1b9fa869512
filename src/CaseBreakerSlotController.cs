/*
 * Holds the spot-type enum and the slot objects for each type of case-break event, and turns an
 * info image on or off on each tap.
 */
using UnityEngine;
using UnityEngine.UI;

public class CaseBreakerSlotController : MonoBehaviour
{
	public enum slotType
	{
		Division,
		Tier,
		Team,
		Conference
	}

	public GameObject DivisionSlot;

	public GameObject TierSlot;

	public GameObject TeamSlot;

	public GameObject ConferenceSlot;

	private bool tapped;

	public Image Infoimage;

	public string eventId;

	public string eventName;

	public slotType SlotType;

	private void Start()
	{
	}

	public void DestroyMe()
	{
		Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// tapped mirrors whether Infoimage is shown, and each call inverts both.
	/// </summary>
	public void OnInfoTapAction()
	{
		if (!tapped)
		{
			Infoimage.gameObject.SetActive(value: true);
			tapped = true;
		}
		else
		{
			tapped = false;
			Infoimage.gameObject.SetActive(value: false);
		}
	}
}
