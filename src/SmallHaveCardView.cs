// The game's SmallHaveCardView, written from its caller CardViewPanel: the collection screen's tab of the cards the user has.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The user's cards of one collection, group or team, one entry per card with its copies counted.
/// An applied filter asks the server again for the user's cards of that collection, group and
/// team.
/// </summary>
public class SmallHaveCardView : SmallCardView
{
    /// <summary>
    /// Where the filter panel rests while closed.
    /// </summary>
    public float filterPositionY = -1680;

    string collectionId;
    string groupId;
    string teamId;

    public void SetData(List<Card> cardList, bool canShowSort, string collectionId, string groupId, string teamId, SceneHandler sceneHandler)
    {
        this.collectionId = collectionId;
        this.groupId = groupId;
        this.teamId = teamId;
        SetCards(cardList, canShowSort, filterPositionY, sceneHandler);
    }

    /// <summary>
    /// The filter is narrowed to this view's collection, group and team, where they are set. A
    /// failed request leaves the cards as they are.
    /// </summary>
    protected override void OnApplyFilter(FilterBody body)
    {
        FilterAttributes filter = body.attributes;
        if (!string.IsNullOrEmpty(collectionId))
            filter.collections = collectionId;
        if (filter.groups == null)
            filter.groups = new List<string>();
        if (filter.teams == null)
            filter.teams = new List<string>();
        if (!string.IsNullOrEmpty(groupId) && !filter.groups.Contains(groupId))
            filter.groups.Add(groupId);
        if (!string.IsNullOrEmpty(teamId) && !filter.teams.Contains(teamId))
            filter.teams.Add(teamId);

        GameManager.getInstance().startLoadingSpinner(sceneHandler.topCanvas.transform);
        GameManager.getInstance().apiHandler.GetUserCards(body, true, collectionId, groupId, teamId, "0", "300", (bool isSuccess, List<Card> userCards) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                GameManager.getInstance().stopLoadingSpinner();
                if (!isSuccess || this == null)
                    return;
                if (userCards == null)
                    userCards = new List<Card>();
                // Grouped as the collection screen groups them: each copy gets the count, then one
                // entry is kept per cmId.
                for (int i = 0; i < userCards.Count; i++)
                {
                    userCards[i].haveIt = true;
                    List<Card> copies = userCards.FindAll(obj => obj.cmId == userCards[i].cmId);
                    userCards[i].card_count = copies.Count;
                    if (copies.Count > 1)
                        userCards[i].SetSameCardInfo(copies);
                }
                allItems = userCards.Distinct(new DistinctItemComparer()).ToList();
                ShowItems(allItems);
            });
        });
    }
}
