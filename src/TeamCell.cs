/*
 * One row in the team picker: SetView fills it from a team model and highlights it when it is the
 * user's current team, keeping the panel for later taps. TapAction moves the panel's highlight
 * from its previously selected row to this one.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeamCell : MonoBehaviour
{

    public GameObject selectedTeam;

    public Image teamLogo;

    public Text teamNameText;

    TeamEditPanelView teamEditPanelView;

    public TeamDetailsModel teamModel;

    public void SetView(TeamDetailsModel teamModel, TeamEditPanelView teamEditPanelView)
    {
        this.teamModel = teamModel;

        GameManager gm = GameManager.getInstance();

        this.teamEditPanelView = teamEditPanelView;


        // The logo arrives through a callback; a destroyed logo Image or a null sprite leaves the
        // current sprite unchanged.
        gm.GetTeamLogo(teamModel.id.ToString(), (Sprite sprite) =>
        {
            if (teamLogo != null)
            {
                if (sprite != null)
                    teamLogo.sprite = sprite;
            }
        });

        teamNameText.text = teamModel.FullTeamName;

       

        UserDetailsResponseModel userModel = gm.dataHandler.GetLatestUserDetails();

        if (teamModel.id.ToString().Equals(userModel.team_id))
        {
            selectedTeam.SetActive(true);
        }
    
    }

    public void TapAction()
    {
        // Must run before CurrentItem, which overwrites prevTeamCell; in the other order the old
        // row would stay highlighted.
        teamEditPanelView.DisablePrevTeam();

        teamEditPanelView.CurrentItem(this);

        selectedTeam.SetActive(true);
    }

    public void UnSelectTeam()
    {
        selectedTeam.SetActive(false);
    }

}
