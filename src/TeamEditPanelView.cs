/*
 * Builds the team picker: Initialize reads the teams file through FileEncryptor, parses it as
 * JSON, and instantiates a TeamItem prefab under content for each team not flagged hideInOb. It
 * remembers the user's current team cell as prevTeamCell; each TeamCell tap unselects that cell,
 * then CurrentItem records the new one, enables saveButton and hands it to action.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TeamEditPanelView : MonoBehaviour
{
    public RectTransform content;

    public Button saveButton;
    public System.Action<TeamCell> action;

    [HideInInspector]
    public TeamCell prevTeamCell;

    // Use this for initialization
    void Start()
    {
        Initialize();
    }

    void Initialize()
    {
        GameObject gameObject = Resources.Load("Prefabs/User_Profile/TeamItem") as GameObject;


        string teamInfo = FileEncryptor.Read(AppConfig.Instance.TeamsInfoPath);
        
        TeamsZipModel zipModel = JsonUtility.FromJson<TeamsZipModel>(teamInfo);

        
        List<TeamDetailsModel> list_teamdModel = zipModel.list.FindAll(obj => obj.hideInOb == false);
        
        for (int i = 0; i < list_teamdModel.Count; i++)
        {
            GameObject teamGo = Instantiate(gameObject, content.transform, false);
            TeamDetailsModel teamModel = list_teamdModel[i];
            // SetView highlights the user's team with the same id-to-team_id string comparison as
            // below, so the highlight and prevTeamCell agree.
            teamGo.GetComponent<TeamCell>().SetView(teamModel, this);

            UserDetailsResponseModel userModel = GameManager.getInstance().dataHandler.GetLatestUserDetails();

            if (teamModel.id.ToString().Equals(userModel.team_id))
            {
                prevTeamCell = teamGo.GetComponent<TeamCell>();
            }

        }


    }

    public void CurrentItem( TeamCell teamCell)
    {
        saveButton.interactable = true;
        prevTeamCell = teamCell;

        // action is invoked without a null check, so it must be assigned before any cell is
        // tapped.
        action(teamCell);
    }

	public void DisablePrevTeam()
	{
		if (null != prevTeamCell) {
			prevTeamCell.UnSelectTeam ();
		}
	}

}
