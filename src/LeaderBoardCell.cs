/*
 * Displays one leaderboard row from one of three data shapes. Each setter colours the row and
 * copies rank, points and nickname into its labels. Values outside a setter's accepted range are
 * skipped, so a reused cell keeps its earlier text in those cases. SetDataForCard also loads the
 * user's profile picture asynchronously.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using P31RestKit;

public class LeaderBoardCell : TableViewCell
{
    public Image LeaderImage;
    public Text LeaderRank;
    public Text LeaderPoints;
    public Text LeaderName;

    public OtherUser _leaderData;
    public BPLeader _BpleaderData;

    /// <summary>
    /// Highlight colour for the logged-in user's row. Other rows use white, except in
    /// SetDataForCard, which always highlights.
    /// </summary>
    private Color32 colorSELECT = new Color32(247, 236, 159, 255);

    public void SetDataForBPLeaderBoard(BPLeader leaderData, bool index , bool percent = false)
    {
        _BpleaderData = leaderData;

        gameObject.name = leaderData.user_id;
        // index is a highlight flag, not a position: true gives colorSELECT to all three labels.
        if (index)
        {
            LeaderName.gameObject.GetComponent<Text>().color = colorSELECT;
            LeaderRank.gameObject.GetComponent<Text>().color = colorSELECT;
            LeaderPoints.gameObject.GetComponent<Text>().color = colorSELECT;
        }
        else
        {
            LeaderName.gameObject.GetComponent<Text>().color = Color.white;
            LeaderRank.gameObject.GetComponent<Text>().color = Color.white;
            LeaderPoints.gameObject.GetComponent<Text>().color = Color.white;
        }
        // percent picks which value fills LeaderPoints: either the win percentage with a % suffix
        // or the rank. LeaderRank is left unchanged here.
        if (percent)
        {
            if(leaderData.battle.w_p >= 0)
            {
                LeaderPoints.text = leaderData.battle.w_p.ToString() +"%";
            }         
           
        }
        else
        {
            if (leaderData.battle.rnk >= 0)
            {
                LeaderPoints.text = leaderData.battle.rnk.ToString();
            }
           
        }

        if (leaderData.nick_name != null)
        {
            // Only this setter shows the nickname upper-cased.
            LeaderName.text = (leaderData.nick_name).ToString().ToUpper();
        }
        
    }

    public void SetData(OtherUser leaderData, bool index)
    {
        _leaderData = leaderData;

        gameObject.name = leaderData.user_id;
        if (index)
        {
            LeaderName.gameObject.GetComponent<Text>().color = colorSELECT;
            LeaderRank.gameObject.GetComponent<Text>().color = colorSELECT;
            LeaderPoints.gameObject.GetComponent<Text>().color = colorSELECT;
        }
        else
        { 
            LeaderName.gameObject.GetComponent<Text>().color = Color.white;
            LeaderRank.gameObject.GetComponent<Text>().color = Color.white;
            LeaderPoints.gameObject.GetComponent<Text>().color = Color.white;
        }
        // Negative values leave earlier text in place.
        if (leaderData.rank >= 0)
        {
            LeaderRank.text = leaderData.rank.ToString();
        }
        if (leaderData.points >= 0)
        {
            LeaderPoints.text = leaderData.points.ToString();
        }
        if (leaderData.user_nick_name != null)
        {
            LeaderName.text = (leaderData.user_nick_name).ToString();
        }        
    }

    public void SetDataForCard(UserPoints leaderData, bool index)
    {
        LeaderName.gameObject.GetComponent<Text>().color = colorSELECT;
        LeaderRank.gameObject.GetComponent<Text>().color = colorSELECT;
        LeaderPoints.gameObject.GetComponent<Text>().color = colorSELECT;

        // Here a zero rank also leaves the rank label as it was, whereas SetData accepts zero.
        if (leaderData.rank > 0)
        {
            LeaderRank.text = leaderData.rank.ToString();
        }
        if (leaderData.points >= 0)
        {
            LeaderPoints.text = leaderData.points.ToString();
        }
        if (leaderData.user_nick_name != null && leaderData.user_nick_name.Length > 0)
        {
            LeaderName.text = (leaderData.user_nick_name).ToString();
        }
        if (leaderData.user_image_url != null && leaderData.user_image_url.Length > 0)
        {
            string  loggedInUser = GameManager.getInstance().dataHandler.GetLatestUserDetails().nick_name;
            // The second argument tells GetProfilePic whether this row's nickname matches the
            // logged-in user's.
            GameManager.getInstance().GetProfilePic(leaderData.user_image_url, leaderData.user_nick_name.Equals(loggedInUser), (sprite) =>
            {
                // The picture arrives later, possibly after the cell has gone, so LeaderImage is
                // checked before it is used.
                if (LeaderImage != null)
                {
                    LeaderImage.sprite = sprite;
                }
            });
        }
    }
}
