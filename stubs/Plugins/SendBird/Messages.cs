// Stand-in for the SendBird chat SDK's messages: a user message with its text, sender and time.
namespace SendBird
{
    public abstract class BaseMessage
    {
        internal BaseMessage(long messageId, long createdAt)
        {
            MessageId = messageId;
            CreatedAt = createdAt;
        }

        public long MessageId { get; }

        /// <summary>When the service stored the message, in milliseconds since the Unix epoch (UTC).</summary>
        public long CreatedAt { get; }
    }

    public class UserMessage : BaseMessage
    {
        internal UserMessage(long messageId, long createdAt, User sender, string message, string data) : base(messageId, createdAt)
        {
            Sender = sender;
            Message = message;
            Data = data;
        }

        public string Message { get; }

        /// <summary>The data string sent along with the text.</summary>
        public string Data { get; }

        public User Sender { get; }
    }
}
