// The game's Pack Wars and Arena battle data: the hands, the rounds played, the exchange body, and the replies of the battle, summary and leaderboard calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#region Hands

/// <summary>
/// The cards of the running battle. FetchCards refills data.cards with both players' cards.
/// </summary>
[Serializable]
public class CardsData
{
    public CardsList data = new CardsList(new List<Card>());
}

/// <summary>
/// Nicknames a bot opponent is given, read from a JSON text asset.
/// </summary>
[Serializable]
public class NickNames
{
    public List<string> nick = new List<string>();
}

/// <summary>
/// The card ids still in one player's hand.
/// </summary>
[Serializable]
public class PlayersCards
{
    public List<string> Cards = new List<string>();
}

/// <summary>
/// Sits on a hand card and holds its id. In Pack Wars a tap on the card plays it; the Arena
/// removes this component and wires its own listener instead.
/// </summary>
public class CardsInfo : MonoBehaviour
{
    public string cardId;

    void Start()
    {
        Button button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(() =>
            {
                if (CardsBattle.instance != null)
                {
                    CardsBattle.instance.StartCoroutine(CardsBattle.instance.CardSelected(cardId, gameObject));
                }
            });
        }
    }
}

#endregion

#region Rounds

/// <summary>
/// One played round: both cards, the two compared attributes, their values and the outcome for
/// the player.
/// </summary>
[Serializable]
public class TurnDetails
{
    public Card playerCard;
    public Card opponentCard;
    public CardParameter parameter_1;
    public CardParameter parameter_2;
    public int player_value1;
    public int player_value2;
    public int opponent_value1;
    public int opponent_value2;
    public BattleStatus gameStatus;
}

/// <summary>
/// The rounds of one battle and how many the player won, lost and drew.
/// </summary>
[Serializable]
public class WarDetails
{
    public List<TurnDetails> rounds = new List<TurnDetails>();
    public int winRounds;
    public int lostRounds;
    public int drawRounds;

    /// <summary>
    /// Records a finished round and counts its outcome.
    /// </summary>
    public void RoundStatus(Card playerCard, Card opponentCard, CardParameter parameter_1, CardParameter parameter_2,
        int player_value1, int player_value2, int opponent_value1, int opponent_value2, BattleStatus status)
    {
        TurnDetails turn = new TurnDetails();
        turn.playerCard = playerCard;
        turn.opponentCard = opponentCard;
        turn.parameter_1 = parameter_1;
        turn.parameter_2 = parameter_2;
        turn.player_value1 = player_value1;
        turn.player_value2 = player_value2;
        turn.opponent_value1 = opponent_value1;
        turn.opponent_value2 = opponent_value2;
        turn.gameStatus = status;
        rounds.Add(turn);

        switch (status)
        {
            case BattleStatus.Won:
                winRounds++;
                break;
            case BattleStatus.Loss:
                lostRounds++;
                break;
            case BattleStatus.Draw:
                drawRounds++;
                break;
        }
    }

    /// <summary>
    /// Forgets every round, for a new battle.
    /// </summary>
    public void ClearGameStatus()
    {
        rounds.Clear();
        winRounds = 0;
        lostRounds = 0;
        drawRounds = 0;
    }
}

#endregion

#region Exchange (PUT body)

/// <summary>
/// A pair of cards placed against each other: the card ids (uocid, utcid), their owners (uoid,
/// utid), the two attributes compared and the winner's user id.
/// </summary>
[Serializable]
public class BPlacedCards
{
    public string uocid;
    public string utcid;
    public string uoid;
    public string utid;
    public string aone;
    public string atwo;
    public string wid;
}

/// <summary>
/// The round just played, the battle status, and the best pairings of the cards still in hand.
/// </summary>
[Serializable]
public class BattleAtt : BPlacedCards
{
    public string bstatus;
    public List<BPlacedCards> summary;
}

[Serializable]
public class BattleExchange
{
    public BattleAtt attributes;
}

[Serializable]
public class ExchangeResponse
{
    public int status;
    public string message;
}

#endregion

#region Battle replies

[Serializable]
public class BattleUpdate
{
    public int status;
    public string message;
}

[Serializable]
public class BattleCreatedInfo
{
    public int status;
    public string message;
    public BattleCreatedData data;
}

[Serializable]
public class BattleCreatedData
{
    public BattleInfo battle_info;
}

[Serializable]
public class BattleCards
{
    public int status;
    public string message;
    public BattleCardsData data;
}

[Serializable]
public class BattleCardsData
{
    public BattleUsersCards cards;
    public BaseUserDetails user_one_info;
    public BaseUserDetails user_two_info;
}

[Serializable]
public class BattleUsersCards
{
    public List<Card> user_one_cards;
    public List<Card> user_two_cards;
}

/// <summary>
/// A battle as the server keeps it. status is empty when there is none, "ended" once it is over;
/// ended_at is in seconds since the Unix epoch.
/// </summary>
[Serializable]
public class BattleInfo
{
    public string _id;
    public string status;
    public double ended_at;
    public List<CardsDistributed> cards_distributed;
}

/// <summary>
/// The battle in the reply of the pending-battle and summary calls.
/// </summary>
[Serializable]
public class InfoAttribute : BattleInfo
{
}

/// <summary>
/// One round of an ended battle, stored as winner (w_) and loser (l_): card image and the values
/// of the two attributes aone and atwo.
/// </summary>
[Serializable]
public class CardsDistributed
{
    public string wid;
    public string w_cim;
    public int w_aone_v;
    public int w_atwo_v;
    public string l_cim;
    public int l_aone_v;
    public int l_atwo_v;
    public string aone;
    public string atwo;
}

#endregion

#region Ranks and leaderboard

/// <summary>
/// A player's battle record: rank, wins, battles played, draws and win percentage.
/// </summary>
[Serializable]
public class BattleStats
{
    public int rnk;
    public int wins;
    public int b_cnt;
    public int d_cnt;
    public int w_p;
}

[Serializable]
public class BattleAttribute
{
    public BattleStats battle;
}

[Serializable]
public class BPLeader
{
    public string user_id;
    public string nick_name;
    public string profile_picture;
    public BattleStats battle = new BattleStats();
}

[Serializable]
public class LeaderBoardBP
{
    public int status;
    public string message;
    public List<BPLeader> data;
}

#endregion
