// Stand-in for the SendBird chat SDK's channels: open channels that users enter, and group channels
// with a fixed member set, each holding its messages in the in-memory chat service.
using System.Collections.Generic;
using System.Linq;

namespace SendBird
{
    public abstract class BaseChannel
    {
        public delegate void SendUserMessageHandler(UserMessage message, SendBirdException e);

        internal readonly List<BaseMessage> messages = new List<BaseMessage>();

        internal BaseChannel(string url)
        {
            Url = url;
        }

        public string Url { get; }

        public bool IsOpenChannel() => this is OpenChannel;

        public bool IsGroupChannel() => this is GroupChannel;

        /// <summary>
        /// Stores the message from the current user and answers the handler with it. The channel
        /// handlers get only what other users send.
        /// </summary>
        public void SendUserMessage(string message, string data, SendUserMessageHandler handler)
        {
            User sender = ChatService.CurrentUser;
            string error = sender == null ? "Connection must be made before you send a message." : CanSend(sender);
            if (error != null)
            {
                ChatService.Callback(() => handler?.Invoke(null, new SendBirdException(error)));
                return;
            }
            UserMessage sent = ChatService.Post(this, sender, message, data);
            ChatService.Callback(() => handler?.Invoke(sent, null));
        }

        public PreviousMessageListQuery CreatePreviousMessageListQuery() => new PreviousMessageListQuery(this);

        /// <summary>Null when the user may send here, otherwise the reason.</summary>
        internal abstract string CanSend(User user);

        /// <summary>Whether a connection gets this channel's new messages.</summary>
        internal abstract bool Receives(ChatService.Session session);
    }

    public class OpenChannel : BaseChannel
    {
        public delegate void OpenChannelGetHandler(OpenChannel channel, SendBirdException e);

        public delegate void OpenChannelEnterHandler(SendBirdException e);

        internal OpenChannel(string url) : base(url)
        {
        }

        /// <summary>
        /// Finds the open channel at url. An open channel is set up on the service's side, so every
        /// URL the app asks for is there: the first request for a URL opens it, empty.
        /// </summary>
        public static void GetChannel(string url, OpenChannelGetHandler handler)
        {
            if (ChatService.CurrentUser == null || string.IsNullOrEmpty(url))
            {
                string error = ChatService.CurrentUser == null ? "Connection must be made before you get a channel." : "Invalid channel URL.";
                ChatService.Callback(() => handler?.Invoke(null, new SendBirdException(error)));
                return;
            }
            OpenChannel channel = ChatService.OpenChannelAt(url);
            ChatService.Callback(() => handler?.Invoke(channel, null));
        }

        /// <summary>Enters the channel for the current connection, so that its messages can be sent and received.</summary>
        public void Enter(OpenChannelEnterHandler handler)
        {
            if (ChatService.CurrentUser == null)
            {
                ChatService.Callback(() => handler?.Invoke(new SendBirdException("Connection must be made before you enter a channel.")));
                return;
            }
            ChatService.Entered.Add(Url);
            ChatService.Callback(() => handler?.Invoke(null));
        }

        internal override string CanSend(User user) => ChatService.Entered.Contains(Url) ? null : "The channel must be entered before you send a message.";

        internal override bool Receives(ChatService.Session session) => session.Entered.Contains(Url);
    }

    public class GroupChannel : BaseChannel
    {
        public delegate void GroupChannelCreateHandler(GroupChannel channel, SendBirdException e);

        public delegate void GroupChannelSetPushPreferenceHandler(SendBirdException e);

        internal readonly List<User> members = new List<User>();
        internal readonly bool isDistinct;
        // Per member: how many of the channel's messages the member has read.
        internal readonly Dictionary<string, int> readCounts = new Dictionary<string, int>();

        internal GroupChannel(string url, bool isDistinct) : base(url)
        {
            this.isDistinct = isDistinct;
        }

        /// <summary>
        /// Creates a group channel of the given users and the current user. With isDistinct, an
        /// existing distinct channel of exactly these members is answered instead.
        /// </summary>
        public static void CreateChannelWithUserIds(List<string> userIds, bool isDistinct, GroupChannelCreateHandler handler)
        {
            User me = ChatService.CurrentUser;
            if (me == null || userIds == null)
            {
                string error = me == null ? "Connection must be made before you create a channel." : "Invalid user ids.";
                ChatService.Callback(() => handler?.Invoke(null, new SendBirdException(error)));
                return;
            }
            GroupChannel channel = ChatService.GroupChannelOf(userIds.Where(id => !string.IsNullOrEmpty(id)).Append(me.UserId), isDistinct);
            ChatService.Callback(() => handler?.Invoke(channel, null));
        }

        public static GroupChannelListQuery CreateMyGroupChannelListQuery() => new GroupChannelListQuery();

        /// <summary>The members, in the order they joined.</summary>
        public List<User> Members => new List<User>(members);

        public BaseMessage LastMessage => messages.Count > 0 ? messages[messages.Count - 1] : null;

        /// <summary>How many messages from other members the current user has not read yet.</summary>
        public int UnreadMessageCount
        {
            get
            {
                User me = ChatService.CurrentUser;
                if (me == null) return 0;
                readCounts.TryGetValue(me.UserId, out int read);
                int unread = 0;
                for (int i = read; i < messages.Count; i++)
                {
                    if (messages[i] is UserMessage m && m.Sender != me) unread++;
                }
                return unread;
            }
        }

        /// <summary>Marks every message in the channel as read by the current user.</summary>
        public void MarkAsRead()
        {
            User me = ChatService.CurrentUser;
            if (me != null && members.Contains(me)) readCounts[me.UserId] = messages.Count;
        }

        public void SetPushPreference(bool pushOn, GroupChannelSetPushPreferenceHandler handler)
        {
            User me = ChatService.CurrentUser;
            if (me == null || !members.Contains(me))
            {
                string error = me == null ? "Connection must be made before you set the push preference." : "Not a member of the channel.";
                ChatService.Callback(() => handler?.Invoke(new SendBirdException(error)));
                return;
            }
            ChatService.Callback(() => handler?.Invoke(null));
        }

        internal override string CanSend(User user) => members.Contains(user) ? null : "Not a member of the channel.";

        internal override bool Receives(ChatService.Session session) => members.Contains(session.User);
    }
}
