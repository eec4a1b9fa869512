// Stand-in for the SendBird chat service itself: an in-memory service inside the process that holds
// the users, the channels and their messages, and hands new messages to the client's channel
// handlers. Every SDK callback runs before the call that caused it returns. The public members are
// the host's hooks (the start and tests): Reset, SetUser, ActAs, UserOfPushToken, Load, Send and Messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SendBird
{
    public static class ChatService
    {
        internal sealed class Session
        {
            public User User;
            public readonly HashSet<string> Entered = new HashSet<string>();
        }

        static readonly Dictionary<string, User> users = new Dictionary<string, User>();
        static readonly Dictionary<string, BaseChannel> channels = new Dictionary<string, BaseChannel>();
        static readonly Dictionary<string, string> pushTokens = new Dictionary<string, string>();
        static readonly List<KeyValuePair<string, SendBirdClient.ChannelHandler>> handlers = new List<KeyValuePair<string, SendBirdClient.ChannelHandler>>();
        // The process's own connection, to which the channel handlers belong; and the session the
        // SDK calls act for (the connection, except inside ActAs).
        static Session connection = new Session();
        static Session acting = connection;
        static long messageSeq;
        static long groupSeq;
        static long lastCreatedAt;

        // ---- host hooks ---------------------------------------------------------------------------
        /// <summary>Forgets every user, channel, message and channel handler, and disconnects.</summary>
        public static void Reset()
        {
            users.Clear();
            channels.Clear();
            pushTokens.Clear();
            handlers.Clear();
            connection = acting = new Session();
            messageSeq = groupSeq = lastCreatedAt = 0;
        }

        /// <summary>Creates or updates a user's profile, as the service's own user records hold it.</summary>
        public static void SetUser(string userId, string nickname, string profileUrl)
        {
            User user = UserOf(userId);
            user.Nickname = nickname ?? string.Empty;
            user.ProfileUrl = profileUrl ?? string.Empty;
        }

        /// <summary>
        /// Runs SDK calls as another user connected from elsewhere (for example, a friend who
        /// creates a channel and sends a message); the process's own connection and its channel
        /// handlers stay as they are, and receive what that user sends.
        /// </summary>
        public static void ActAs(string userId, Action calls)
        {
            Session saved = acting;
            acting = new Session { User = UserOf(userId) };
            try
            {
                calls();
            }
            finally
            {
                acting = saved;
            }
        }

        /// <summary>The user for whom a push token was registered (the service pushes that user's messages to it), or null.</summary>
        public static string UserOfPushToken(string token) => pushTokens.TryGetValue(token, out string userId) ? userId : null;

        internal static void RegisterPushToken(string token) => pushTokens[token] = CurrentUser.UserId;

        /// <summary>
        /// Loads the service's records from a JSON file, as the game's backend registered them: "users"
        /// (user_id, nickname, profile_url), "open_channels" (url, messages) and "group_channels" (url,
        /// members, messages), each message a sender's user id and a text. The messages are stored in
        /// order, as sent by their senders.
        /// </summary>
        public static void Load(string file)
        {
            var records = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(file));
            foreach (var u in records["users"] ?? new Newtonsoft.Json.Linq.JArray())
                SetUser((string)u["user_id"], (string)u["nickname"], (string)u["profile_url"]);
            foreach (var c in records["open_channels"] ?? new Newtonsoft.Json.Linq.JArray())
                LoadMessages(OpenChannelAt((string)c["url"]), c["messages"]);
            foreach (var c in records["group_channels"] ?? new Newtonsoft.Json.Linq.JArray())
            {
                var group = new GroupChannel((string)c["url"] ?? "sendbird_group_channel_" + (++groupSeq), true);
                group.members.AddRange(c["members"].Select(m => UserOf((string)m)));
                channels[group.Url] = group;
                LoadMessages(group, c["messages"]);
            }
        }

        static void LoadMessages(BaseChannel channel, Newtonsoft.Json.Linq.JToken messages)
        {
            foreach (var m in messages ?? new Newtonsoft.Json.Linq.JArray())
                Post(channel, UserOf((string)m["sender"]), (string)m["text"], null);
        }

        /// <summary>
        /// A user connected from elsewhere sends a message to the channel at channelUrl (entering it
        /// first when it is an open channel); the process's connection receives it through its handlers.
        /// </summary>
        public static void Send(string userId, string channelUrl, string text)
        {
            if (!channels.TryGetValue(channelUrl, out BaseChannel channel)) throw new ArgumentException("no channel " + channelUrl);
            ActAs(userId, () =>
            {
                if (channel is OpenChannel) acting.Entered.Add(channelUrl);
                channel.SendUserMessage(text, DateTime.UtcNow.ToString(), null);
            });
        }

        /// <summary>The messages stored in the channel at channelUrl, oldest first: each sender's user id and text.</summary>
        public static List<KeyValuePair<string, string>> Messages(string channelUrl) =>
            channels.TryGetValue(channelUrl, out BaseChannel channel)
                ? channel.messages.OfType<UserMessage>().Select(m => new KeyValuePair<string, string>(m.Sender.UserId, m.Message)).ToList()
                : new List<KeyValuePair<string, string>>();

        // ---- the service ----------------------------------------------------------------------
        internal static User CurrentUser => acting.User;

        internal static HashSet<string> Entered => acting.Entered;

        internal static IEnumerable<GroupChannel> GroupChannels => channels.Values.OfType<GroupChannel>();

        internal static User Connect(string userId)
        {
            User user = UserOf(userId);
            if (acting.User != user)
            {
                acting.User = user;
                acting.Entered.Clear();
            }
            return user;
        }

        internal static void AddHandler(string identifier, SendBirdClient.ChannelHandler handler)
        {
            int index = handlers.FindIndex(h => h.Key == identifier);
            var entry = new KeyValuePair<string, SendBirdClient.ChannelHandler>(identifier, handler);
            if (index >= 0) handlers[index] = entry;
            else handlers.Add(entry);
        }

        internal static void RemoveHandler(string identifier) => handlers.RemoveAll(h => h.Key == identifier);

        /// <summary>Runs an SDK callback; what it throws is logged, as the SDK's dispatcher does, and not passed to the caller.</summary>
        internal static void Callback(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                UnityEngine.Lifecycle.Report(e);
            }
        }

        internal static OpenChannel OpenChannelAt(string url)
        {
            if (channels.TryGetValue(url, out BaseChannel found) && found is OpenChannel open) return open;
            open = new OpenChannel(url);
            channels[url] = open;
            return open;
        }

        internal static GroupChannel GroupChannelOf(IEnumerable<string> userIds, bool isDistinct)
        {
            List<User> members = userIds.Distinct().Select(UserOf).ToList();
            if (isDistinct)
            {
                GroupChannel existing = GroupChannels.FirstOrDefault(c => c.isDistinct && c.members.Count == members.Count && members.All(c.members.Contains));
                if (existing != null) return existing;
            }
            var channel = new GroupChannel("sendbird_group_channel_" + (++groupSeq), isDistinct);
            channel.members.AddRange(members);
            channels[channel.Url] = channel;
            return channel;
        }

        /// <summary>Stores a message from sender and hands it to the connection's handlers when it is another user's.</summary>
        internal static UserMessage Post(BaseChannel channel, User sender, string text, string data)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            lastCreatedAt = Math.Max(now, lastCreatedAt + 1);
            var message = new UserMessage(++messageSeq, lastCreatedAt, sender, text, data);
            channel.messages.Add(message);
            if (channel is GroupChannel group) group.readCounts[sender.UserId] = group.messages.Count;

            User me = connection.User;
            if (me != null && sender != me && channel.Receives(connection))
            {
                // The handlers belong to the connection: what they call acts for its user.
                Session saved = acting;
                acting = connection;
                try
                {
                    foreach (var entry in handlers.ToList())
                    {
                        var received = entry.Value?.OnMessageReceived;
                        if (received != null) Callback(() => received(channel, message));
                    }
                }
                finally
                {
                    acting = saved;
                }
            }
            return message;
        }

        static User UserOf(string userId)
        {
            if (!users.TryGetValue(userId, out User user))
            {
                user = new User(userId);
                users[userId] = user;
            }
            return user;
        }
    }
}
