// The game's OfferCell, written from its caller TradeDetailsViewController: one bid on a trade, shown as a toggle of the details screen's offer group.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One bid in the trade details' offer list: the bidder, their level and how many cards they
/// propose. Its toggle sits in the screen's group; turning it on or off reports the cell to the
/// screen, which then shows or hides that bid's cards.
/// </summary>
public class OfferCell : TableViewCell
{
    public Toggle toggle;
    public Image userImage;
    public Text userName;
    public Text level;
    public Text cardsCount;

    /// <summary>
    /// The bid this cell shows.
    /// </summary>
    public BidUserDetails BidUser { get; private set; }

    public int Index { get; private set; }

    /// <summary>
    /// Falls back to a Toggle on the same object. The toggle reports itself, so setting isOn from
    /// code reports the cell as a tap does.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        if (toggle == null)
            toggle = GetComponent<Toggle>();
        toggle.onValueChanged.AddListener(OnToggleAction);
    }

    public void Load(BidUserDetails bidUser, List<Card> proposedCards, int index, ToggleGroup group, ISelectCell selectCell)
    {
        BidUser = bidUser;
        Index = index;
        iSelectCell = selectCell;
        toggle.group = group;

        BaseUserDetails user = bidUser.user_info;
        userName.text = user != null ? user.nick_name : string.Empty;
        level.text = bidUser.scores != null ? bidUser.scores.level.ToString() : string.Empty;
        cardsCount.text = (proposedCards != null ? proposedCards.Count : 0).ToString();

        if (user != null)
        {
            // The picture may arrive after the cell was destroyed with its screen.
            GameManager.getInstance().GetProfilePic(user.profile_picture, false, delegate (Sprite sprite)
            {
                if (userImage != null && sprite != null)
                {
                    userImage.sprite = sprite;
                }
            });
        }
    }

    /// <summary>
    /// The controller may refuse the selection, as it does for guests.
    /// </summary>
    void OnToggleAction(bool isOn)
    {
        if (iSelectCell != null && iSelectCell.CanSelectCell(this))
        {
            iSelectCell.OnSelectCell(this, isOn);
        }
    }
}
