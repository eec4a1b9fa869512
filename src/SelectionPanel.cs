/*
 * Lets the user pick a favourite team during onboarding and sends that choice to the server.
 * SetData hooks the top bar's button event, hides its left button and hands this panel to the
 * table view. SetNewItem records a chosen team's model and name. The top bar's right button then
 * reaches TopBarButtonAction, which calls ShowNext only once a name is held. ShowNext builds the
 * user attributes from the stored model and the saved token and posts them. On success it switches
 * to the home scene and detaches the button handler.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using API;
using UnityEngine;
using UnityEngine.UI;

public class SelectionPanel : MonoBehaviour
{
    public GameObject tutorialObject;
    public Transform content;

    public Text headingText;
    public SelectionPanelTableView tableView;

    public string selectedString = string.Empty;
    public string selectedMarket = string.Empty;

    /// <summary>
    /// Set together with selectedString in SetNewItem. TopBarButtonAction checks only that this is
    /// non-empty before sending.
    /// </summary>
    public string str_SelectedPlayerName;

    private TopPanel topPanel;

    private TeamDetailsModel selectedTeamDetailsModel;
    /// <summary>
    /// Cleared on the first selection, so the tutorial overlay is created at most once per panel
    /// instance, however many teams are tapped.
    /// </summary>
    private bool canTutorialEnable = true;
    private GameManager gameManager;

    public void SetData(TopPanel _TopPanel)
    {
        gameManager = GameManager.getInstance();
        AnalyticsManager.FirePage("TEAM_SELECTION");
        AnalyticsManager.FireActivity("teamSelection");

        // Top Bar
        this.topPanel = _TopPanel;
        // ShowNext detaches this handler only after a successful request.
        topPanel.buttonPressed += TopBarButtonAction;
        topPanel.leftButton.enabled = false;
        topPanel.leftButtonImage.gameObject.SetActive(false);

        headingText.text = LocalizationManager.Instance.GetText("ChooseYourFavTeam").ToUpper();
        tableView.SetData(this, topPanel.transform.parent);
    }

    public void DisablePrevItem()
    {
        // Unselects each child of content, so every child must carry a SelectedItem component.
        for (int i = 0; i < content.childCount; i++)
        {
            content.GetChild(i).GetComponent<SelectedItem>().UnselectItem();
        }
    }

    public void SetNewItem(SelectedItem item, TeamDetailsModel teamDetailsModel)
    {
        selectedTeamDetailsModel = teamDetailsModel;
        selectedString = teamDetailsModel.FullTeamName;
        str_SelectedPlayerName = selectedString;

        if (canTutorialEnable)
        {
            GameObject tut = Instantiate(tutorialObject, topPanel.transform, false);
            canTutorialEnable = false;
            // Moving it to the last sibling draws it above the top panel's other children.
            tut.transform.SetAsLastSibling();
        }

        // The choice is also saved locally under SelectedTeam, before any server call is made.
        PlayerPrefs.SetString("SelectedTeam", teamDetailsModel.FullTeamName);
    }

    void ShowNext()
    {
        gameManager.startLoadingSpinner(topPanel.transform.parent);

        // The token's guestId picks both the source tag and the API call. An empty id sends Social
        // through UpdateUserDetails; a non-empty id sends Guest through AddUserDetails.
        string JsonData = FileEncryptor.Read(AppConfig.Instance.TokenPath);
        TokenModel tokenModel = JsonUtility.FromJson<TokenModel>(JsonData);

        Dictionary<string, string> requestBody;
        requestBody = new Dictionary<string, string>();

        var attributes = new JSONObject();
        attributes.AddField(UserDetailsRequestKeys.fav_team, selectedTeamDetailsModel.FullTeamName);
        attributes.AddField(UserDetailsRequestKeys.team_id, selectedTeamDetailsModel.id.ToString());
        attributes.AddField(UserDetailsRequestKeys.on_boarding_stage, "1");
        if (string.IsNullOrEmpty(tokenModel.guestId))
            attributes.AddField(UserDetailsRequestKeys.source, "Social");
        else
            attributes.AddField(UserDetailsRequestKeys.source, "Guest");

        // All attributes go in as one JSON string under a single key, not as separate fields.
        requestBody.Add(UserRequestKeys.attributes, attributes.ToString());
        if (string.IsNullOrEmpty(tokenModel.guestId))
            gameManager.apiHandler.UpdateUserDetails(requestBody, null, string.Empty, string.Empty, true, (isSuccess) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (isSuccess)
                        gameManager.sceneController.SwitchScene(SceneType.HomeScene, null);
                    // The spinner stops whether or not the call succeeded, so a failure leaves the
                    // panel usable for another try.
                    gameManager.stopLoadingSpinner();
                });
                // In this branch the handler is removed only on success, so after a failed update
                // the right button can send the request again.
                if (isSuccess)
                    topPanel.buttonPressed -= TopBarButtonAction;
            });
        else
            gameManager.apiHandler.AddUserDetails(requestBody, null, string.Empty, string.Empty, true, (isSuccess) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (isSuccess)
                    {
                        gameManager.sceneController.SwitchScene(SceneType.HomeScene, null);
                        // As in the other branch, the handler stays attached after a failure so
                        // the user can retry.
                        topPanel.buttonPressed -= TopBarButtonAction;
                    }

                    gameManager.stopLoadingSpinner();
                });
            });
    }

    public void TopBarButtonAction(bool isRightPressed)
    {
        if (isRightPressed && !string.IsNullOrEmpty(str_SelectedPlayerName))
        {
            ShowNext();
        }
    }
}
