// The game's connection for a Pack Wars battle between two phones: matchmaking by pack and the
// messages of the match, over TCP at the address of the packWarsMatchAddress setting (AppConfig;
// this machine's loopback). The first game to look for a match with a pack opens it there as its
// host; a game that looks for a match while one is open joins it when its pack is of the same
// kind. A match nobody joins stays open until the battle stops waiting (CardsBattle.CheckForBot),
// leaves it and plays its own bot, as it does on a phone when nobody answers in time.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// One per app (Getinstance). Connect looks for a match for a pack: it joins the open one, or opens
/// one with this player as its host (isServer). When the opponent is there, both games get
/// OnPlayerConnected with the opponent's connection id, then each message the opponent sends
/// (onMessageReceived: connection id, "channel/payload", channel id), read on the main thread at
/// each frame, as a game's network update reads them. An
/// opponent that leaves the match or drops is reported by ConnectionClosed after the transport's
/// disconnect timeout, unless this game has left the match by then (as both do when a battle ends).
/// </summary>
public class ConnectionSetup
{
    static ConnectionSetup instance;

    public event Action<int> OnPlayerConnected;
    public event Action ConnectionClosed;
    public event Action<int, string, int> onMessageReceived;

    /// <summary>True for the match's host, who creates the battle on the server and settles each round.</summary>
    public bool isServer;

    /// <summary>Game seconds after which an opponent that left or dropped is reported, as a network's disconnect timeout.</summary>
    public const float DisconnectTimeout = 10f;

    /// <summary>The opponent's connection: its id, and the writer of the line-framed messages ("channel message").</summary>
    class Peer
    {
        public int id;
        public TcpClient client;
        public StreamWriter writer;
        public readonly Decoder decoder = Encoding.UTF8.GetDecoder();
        public readonly StringBuilder received = new StringBuilder();
    }

    readonly object sync = new object();
    TcpListener listener;
    Peer peer;
    int nextConnectionId;
    UnityMainThreadDispatcher dispatcher;

    public static ConnectionSetup Getinstance()
    {
        if (instance == null)
        {
            instance = new ConnectionSetup();
        }
        return instance;
    }

    /// <summary>
    /// Looks for an opponent with a pack of the same kind: any previous match is left, then the
    /// open match is joined if there is one for this pack; otherwise this game opens one as its host.
    /// </summary>
    public void Connect(string packMetaId)
    {
        DestroyPreviousMatch();
        dispatcher = UnityMainThreadDispatcher.Instance();
        IPEndPoint address = MatchAddress();
        if (Join(address, packMetaId))
        {
            isServer = false;
            return;
        }
        isServer = true;
        TcpListener opened = new TcpListener(address);
        try
        {
            opened.Start();
        }
        catch (SocketException)
        {
            // Another game's match, for another pack, holds the address: nobody can join this one.
            return;
        }
        lock (sync)
        {
            listener = opened;
        }
        new Thread(() => Accept(opened, packMetaId)) { IsBackground = true }.Start();
    }

    static IPEndPoint MatchAddress()
    {
        string[] parts = AppConfig.Instance.packWarsMatchAddress.Split(':');
        return new IPEndPoint(IPAddress.Parse(parts[0]), int.Parse(parts[1]));
    }

    /// <summary>Joins the match open at the address if it is for this pack; false when there is none or it is not.</summary>
    bool Join(IPEndPoint address, string packMetaId)
    {
        TcpClient client = new TcpClient();
        try
        {
            client.Connect(address);
            NetworkStream stream = client.GetStream();
            stream.ReadTimeout = 5000;
            StreamWriter writer = Writer(stream);
            writer.WriteLine("join " + packMetaId);
            if (ReadLine(stream) != "welcome")
            {
                client.Close();
                return false;
            }
            Open(client, writer);
            return true;
        }
        catch (Exception e) when (e is SocketException || e is IOException)
        {
            client.Close();
            return false;
        }
    }

    /// <summary>The host's side: takes the first game that asks to join with the same pack; the match is then full.</summary>
    void Accept(TcpListener opened, string packMetaId)
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = opened.AcceptTcpClient();
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                return;
            }
            try
            {
                NetworkStream stream = client.GetStream();
                stream.ReadTimeout = 5000;
                StreamWriter writer = Writer(stream);
                bool samePack = ReadLine(stream) == "join " + packMetaId;
                lock (sync)
                {
                    if (samePack && listener == opened && peer == null)
                    {
                        writer.WriteLine("welcome");
                        Open(client, writer);
                        return;
                    }
                }
                writer.WriteLine("busy");
                client.Close();
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                client.Close();
            }
        }
    }

    static StreamWriter Writer(Stream stream)
    {
        return new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
    }

    /// <summary>Reads one line of the handshake a byte at a time, so that nothing after it is taken from the connection.</summary>
    static string ReadLine(Stream stream)
    {
        var line = new MemoryStream();
        int b;
        while ((b = stream.ReadByte()) >= 0 && b != '\n')
        {
            line.WriteByte((byte)b);
        }
        return b < 0 ? null : Encoding.UTF8.GetString(line.ToArray());
    }

    /// <summary>Takes the opponent's connection: no one else can join; the opponent is announced and read on the main thread.</summary>
    void Open(TcpClient client, StreamWriter writer)
    {
        // Each message goes out at once (no batching of small writes), as a game's messages must.
        client.NoDelay = true;
        Peer opened;
        lock (sync)
        {
            opened = new Peer { id = ++nextConnectionId, client = client, writer = writer };
            peer = opened;
            listener?.Stop();
            listener = null;
        }
        dispatcher.Enqueue(() =>
        {
            if (peer == opened)
            {
                OnPlayerConnected?.Invoke(opened.id);
                Receive(opened);
            }
        });
    }

    /// <summary>Once a frame: hands on each whole message line that has come, and notices the connection's end.</summary>
    void Receive(Peer from)
    {
        if (peer != from)
        {
            return;
        }
        Socket socket = from.client.Client;
        bool ended;
        try
        {
            byte[] buffer = new byte[4096];
            char[] chars = new char[buffer.Length];
            while (socket.Available > 0)
            {
                int read = socket.Receive(buffer);
                from.received.Append(chars, 0, from.decoder.GetChars(buffer, 0, read, chars, 0));
            }
            ended = socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0;
        }
        catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
        {
            ended = true;
        }
        string text = from.received.ToString();
        int end;
        while ((end = text.IndexOf('\n')) >= 0)
        {
            string line = text.Substring(0, end);
            text = text.Substring(end + 1);
            int space = line.IndexOf(' ');
            onMessageReceived?.Invoke(from.id, line.Substring(space + 1), int.Parse(line.Substring(0, space)));
            if (peer != from)
            {
                return;
            }
        }
        from.received.Clear().Append(text);
        if (ended)
        {
            Dropped(from, -1f);
            return;
        }
        dispatcher.Enqueue(() => Receive(from));
    }

    /// <summary>The opponent left or dropped: after the disconnect timeout, unless this game left first, it is reported.</summary>
    void Dropped(Peer from, float since)
    {
        if (peer != from)
        {
            return;
        }
        if (since < 0f)
        {
            since = Time.time;
        }
        if (Time.time - since < DisconnectTimeout)
        {
            dispatcher.Enqueue(() => Dropped(from, since));
            return;
        }
        DestroyPreviousMatch();
        ConnectionClosed?.Invoke();
    }

    /// <summary>
    /// Sends a message to the connection of that id, as a line "channel message". A message for a
    /// connection that is not (or no longer) the opponent's is dropped, as the network drops one.
    /// </summary>
    public void SendMessageOverNetwork(string message, int channelId, int connectionId)
    {
        Peer to = peer;
        if (to == null || to.id != connectionId)
        {
            return;
        }
        try
        {
            lock (to)
            {
                to.writer.WriteLine(channelId + " " + message);
            }
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
        {
            // The connection dropped; Receive reports it.
        }
    }

    /// <summary>Leaves the open match, if any: it takes no one else, and the opponent's connection is closed. isServer stays.</summary>
    public void DestroyPreviousMatch()
    {
        Peer left;
        lock (sync)
        {
            listener?.Stop();
            listener = null;
            left = peer;
            peer = null;
        }
        left?.client.Close();
    }

    /// <summary>The battle screen goes away: the match is left and the screen's handlers are let go.</summary>
    public void Disconnect()
    {
        DestroyPreviousMatch();
        OnPlayerConnected = null;
        ConnectionClosed = null;
        onMessageReceived = null;
    }
}
