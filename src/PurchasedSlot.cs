/*
 * Fills one purchased-slot row: the name is shown upper-cased, and the logo area shows either a
 * fetched team logo or a default logo.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchasedSlot : MonoBehaviour
{

    public Text teamName;
    public Image teamLogo;
    public Image defaultLogo;

    public void SetData(string _slotType, string _name,string teamId = null)
    {
        teamName.text = _name.ToUpper();

        // With a team id, nothing changes until the logo callback returns a non-null sprite; only
        // then is the team logo shown and the default hidden.
        if(teamId != null)
        {
            GameManager.getInstance().GetTeamLogo(teamId, (sprite) =>
            {
                if (sprite != null)
                {
                    teamLogo.sprite = sprite;
                    teamLogo.transform.parent.gameObject.SetActive(true);
                    defaultLogo.gameObject.SetActive(false);
                }
            });
        }
        else
        {
            defaultLogo.gameObject.SetActive(true);
            teamLogo.transform.parent.gameObject.SetActive(false);
        }
       
    }
}
