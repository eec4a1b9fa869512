// The game's connection for a Pack Wars battle between two phones: matchmaking by pack and the
// messages of the match. The multiplayer relay that matched two players and carried their messages
// is a network service that can't be had here, so this build runs the connection in-process, where
// no other phone can join: Connect opens the player's match as its host and nobody joins it. The
// battle then does what it does on a phone when nobody answers in time: after its wait
// (CardsBattle.CheckForBot) it leaves the match and plays its own bot opponent, and tells the server
// that the battle is against a bot.
using System;

/// <summary>
/// One per app (Getinstance). Connect opens a match for a pack with this player as its host
/// (isServer). On a network an opponent joining would raise OnPlayerConnected with the opponent's
/// connection id, each of its messages onMessageReceived (connection id, "channel/payload", channel
/// id), and its connection dropping ConnectionClosed; in-process no opponent joins, so none of them
/// is raised. DestroyPreviousMatch leaves the match on purpose and keeps isServer, since the bot
/// battle that follows is settled by this side.
/// </summary>
public class ConnectionSetup
{
    static ConnectionSetup instance;

    public event Action<int> OnPlayerConnected;
    public event Action ConnectionClosed;
    public event Action<int, string, int> onMessageReceived;

    /// <summary>True for the match's host, who creates the battle on the server and settles each round.</summary>
    public bool isServer;

    /// <summary>The pack (pack meta id) whose match is open, or null when none is.</summary>
    string openMatch;

    public static ConnectionSetup Getinstance()
    {
        if (instance == null)
        {
            instance = new ConnectionSetup();
        }
        return instance;
    }

    /// <summary>
    /// Looks for an opponent with a pack of the same kind: any previous match is left, then a match
    /// for this pack is opened with this player as its host.
    /// </summary>
    public void Connect(string packMetaId)
    {
        DestroyPreviousMatch();
        openMatch = packMetaId;
        isServer = true;
    }

    /// <summary>
    /// Sends a message to the connection of that id. No opponent is ever connected in-process, so
    /// the message has nobody to reach and is dropped, as the network drops one for a closed
    /// connection.
    /// </summary>
    public void SendMessageOverNetwork(string message, int channelId, int connectionId)
    {
    }

    /// <summary>Leaves the open match, if any. isServer stays.</summary>
    public void DestroyPreviousMatch()
    {
        openMatch = null;
    }

    /// <summary>Closes the connection when the battle screen goes away.</summary>
    public void Disconnect()
    {
        DestroyPreviousMatch();
    }
}
