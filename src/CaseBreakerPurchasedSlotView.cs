/*
 * Lists the user's purchased spots by instantiating one PurchasedSlot prefab per entry under
 * slotHolder. For TEAM and TIER events the entries are team ids, and their names are looked up
 * through CasebreakerController; for other types each entry is shown as the name itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class CaseBreakerPurchasedSlotView : MonoBehaviour
{
	public GameObject slotHolder;

	public Text headingText;

	private void Start()
	{
	}

	public void DestroyMe()
	{
		Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// An empty list adds nothing. teamName stays null when the second child of the main canvas has
	/// no CasebreakerController or when the id has no match.
	/// </summary>
	public void SetData(System.Collections.Generic.List<string> teamIds, string slotType = null)
	{
		if (teamIds.Count <= 0)
		{
			return;
		}
		for (int i = 0; i < teamIds.Count; i++)
		{
			string path = "Prefabs/CaseBreaker/PurchasedSlot";
			GameObject gameObject = (GameObject)Object.Instantiate(Resources.Load(path));
			gameObject.transform.SetParent(slotHolder.transform, worldPositionStays: false);
			string teamId = null;
			string teamName = null;
			if (slotType == "TEAM" || slotType == "TIER")
			{
				teamId = teamIds[i];
				CasebreakerController component = GameManager.getInstance().sceneHandler.mainCanvas.transform.GetChild(1).GetComponent<CasebreakerController>();
				if (component != null)
				{
					teamName = component.GetTeamName(teamIds[i]);
				}
				gameObject.GetComponent<PurchasedSlot>().SetData(slotType, teamName, teamId);
			}
			else
			{
				teamName = teamIds[i];
				gameObject.GetComponent<PurchasedSlot>().SetData(slotType, teamName);
			}
		}
	}
}
