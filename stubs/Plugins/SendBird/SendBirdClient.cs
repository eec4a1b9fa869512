// Stand-in for the SendBird chat SDK's client: connecting a user, the channel handlers that receive
// new messages, and push-token registration, over the in-memory chat service (ChatService.cs).
namespace SendBird
{
    public static class SendBirdClient
    {
        public enum ConnectionState { CONNECTING, OPEN, CLOSED }

        public enum PushTokenRegistrationStatus { SUCCESS, PENDING, ERROR }

        public delegate void ConnectHandler(User user, SendBirdException e);

        public delegate void PushTokenRegistrationHandler(PushTokenRegistrationStatus status, SendBirdException e);

        /// <summary>Receives the messages that other users send to the channels the current user is in.</summary>
        public class ChannelHandler
        {
            public delegate void MessageReceivedDelegate(BaseChannel channel, BaseMessage message);

            public MessageReceivedDelegate OnMessageReceived;
        }

        /// <summary>
        /// Connects as userId, creating the user on first connect (with an empty nickname, as the
        /// service does). Connecting as another user replaces the current connection. The handler
        /// runs before Connect returns.
        /// </summary>
        public static void Connect(string userId, ConnectHandler handler)
        {
            if (string.IsNullOrEmpty(userId))
            {
                ChatService.Callback(() => handler?.Invoke(null, new SendBirdException("Invalid user id.")));
                return;
            }
            User user = ChatService.Connect(userId);
            ChatService.Callback(() => handler?.Invoke(user, null));
        }

        public static ConnectionState GetConnectionState() => ChatService.CurrentUser != null ? ConnectionState.OPEN : ConnectionState.CLOSED;

        /// <summary>Adds the handler under identifier, replacing one already added under it.</summary>
        public static void AddChannelHandler(string identifier, ChannelHandler handler) => ChatService.AddHandler(identifier, handler);

        /// <summary>Removes the handler added under identifier, if there is one.</summary>
        public static void RemoveChannelHandler(string identifier) => ChatService.RemoveHandler(identifier);

        /// <summary>Registers the token for the current user: SUCCESS when connected, PENDING before that.</summary>
        public static void RegisterFCMPushTokenForCurrentUser(string token, PushTokenRegistrationHandler handler)
        {
            if (ChatService.CurrentUser == null)
            {
                ChatService.Callback(() => handler?.Invoke(PushTokenRegistrationStatus.PENDING, null));
                return;
            }
            if (string.IsNullOrEmpty(token))
            {
                ChatService.Callback(() => handler?.Invoke(PushTokenRegistrationStatus.ERROR, new SendBirdException("Invalid push token.")));
                return;
            }
            ChatService.RegisterPushToken(token);
            ChatService.Callback(() => handler?.Invoke(PushTokenRegistrationStatus.SUCCESS, null));
        }
    }

    public class SendBirdException : System.Exception
    {
        public SendBirdException(string message) : base(message)
        {
        }
    }

    public class User
    {
        internal User(string userId)
        {
            UserId = userId;
            Nickname = string.Empty;
            ProfileUrl = string.Empty;
        }

        public string UserId { get; }
        public string Nickname { get; internal set; }
        public string ProfileUrl { get; internal set; }
    }
}
