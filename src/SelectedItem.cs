// The game's SelectedItem, written from its callers SelectionPanel and SelectionPanelTableView: one team's row
// in the onboarding's favourite-team list.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A team row of the selection panel. Rows are reused by the table, so each SetData shows whether its team
/// is the panel's current pick. Tapping a row makes its team the pick: the other rows are cleared, the
/// panel is told, and the top bar's Next button lights up.
/// </summary>
public class SelectedItem : TableViewCell
{
    public Text teamNameText;
    public Image teamLogo;
    public GameObject selectedImage;

    private TeamDetailsModel team;
    private SelectionPanel panel;
    private TopPanel topPanel;

    public void SetData(TeamDetailsModel _team, SelectionPanel _panel, int index, TopPanel _topPanel)
    {
        team = _team;
        panel = _panel;
        topPanel = _topPanel;

        teamNameText.text = team.FullTeamName.ToUpper();
        selectedImage.SetActive(!string.IsNullOrEmpty(panel.selectedString) && panel.selectedString.Equals(team.FullTeamName));

        teamLogo.sprite = null;
        TeamDetailsModel shownTeam = team;
        GameManager.getInstance().GetTeamLogo(team.id.ToString(), (Sprite sprite) =>
        {
            // A reused row may show another team by the time the logo is read.
            if (this != null && team == shownTeam)
            {
                teamLogo.sprite = sprite;
            }
        });
    }

    public void UnselectItem()
    {
        selectedImage.SetActive(false);
    }

    /// <summary>
    /// The row's button action.
    /// </summary>
    public void OnTapItem()
    {
        if (team == null)
        {
            return;
        }
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        panel.DisablePrevItem();
        selectedImage.SetActive(true);
        panel.SetNewItem(this, team);
        topPanel.go_RighButtonGlow.SetActive(true);
    }
}
