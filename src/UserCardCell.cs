/*
 * Fills a card row with a player's points, name and position, plus a team logo that arrives later
 * through a callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserCardCell : TableViewCell {
    public Image PlayerImage, PlayerTeamLogo;
    public Text PlayerRank, PlayerName, PlayerPosition;
    public GameObject shineObject;

    public void SetUserData(CardsPoint leaderData)
    {
		// Each label is written only when its value is non-negative or non-empty; otherwise it
		// keeps its old text.
		if(leaderData.points>=0){
			this.PlayerRank.text = leaderData.points.ToString();
		}
		if(leaderData.player_name != null && leaderData.player_name.Length > 0){
			this.PlayerName.text = leaderData.player_name + "";
		}
		if(leaderData.player_position != null && leaderData.player_position.Length > 0){
			this.PlayerPosition.text = leaderData.player_position + "";
		}

		GameManager.getInstance().GetTeamLogo(leaderData.team_id.ToString(), (sprite =>
        {
            // A null sprite leaves the current logo in place.
            if (sprite != null)
            {
                PlayerTeamLogo.sprite = sprite;
            }
        }));
    }
}
