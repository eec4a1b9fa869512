// Stand-in for the SendBird chat SDK's queries: a channel's earlier messages, page by page going
// back in time, and the current user's group channels, page by page.
using System.Collections.Generic;
using System.Linq;

namespace SendBird
{
    public class PreviousMessageListQuery
    {
        public delegate void MessageListQueryResult(List<BaseMessage> messages, SendBirdException e);

        readonly BaseChannel channel;
        // The messages before this index are still to be loaded; -1 until the first load.
        int end = -1;

        internal PreviousMessageListQuery(BaseChannel channel)
        {
            this.channel = channel;
        }

        /// <summary>
        /// Loads up to limit messages before those already loaded (the latest ones first time):
        /// oldest first, or newest first with reverse.
        /// </summary>
        public void Load(int limit, bool reverse, MessageListQueryResult handler)
        {
            if (ChatService.CurrentUser == null)
            {
                ChatService.Callback(() => handler?.Invoke(null, new SendBirdException("Connection must be made before you load messages.")));
                return;
            }
            if (end < 0) end = channel.messages.Count;
            int start = System.Math.Max(0, end - System.Math.Max(0, limit));
            var page = channel.messages.GetRange(start, end - start);
            end = start;
            if (reverse) page.Reverse();
            ChatService.Callback(() => handler?.Invoke(page, null));
        }
    }

    public class GroupChannelListQuery
    {
        public delegate void GroupChannelListQueryResult(List<GroupChannel> channels, SendBirdException e);

        const int Limit = 20;
        int next;

        internal GroupChannelListQuery()
        {
        }

        /// <summary>
        /// The next page of the current user's group channels that hold messages, the most recently
        /// active first; an empty list once all have been listed.
        /// </summary>
        public void Next(GroupChannelListQueryResult handler)
        {
            User me = ChatService.CurrentUser;
            if (me == null)
            {
                ChatService.Callback(() => handler?.Invoke(null, new SendBirdException("Connection must be made before you list channels.")));
                return;
            }
            var page = ChatService.GroupChannels
                .Where(c => c.members.Contains(me) && c.LastMessage != null)
                .OrderByDescending(c => c.LastMessage.MessageId)
                .Skip(next).Take(Limit).ToList();
            next += page.Count;
            ChatService.Callback(() => handler?.Invoke(page, null));
        }
    }

    /// <summary>Held by the chat screens; they never run one.</summary>
    public class OpenChannelListQuery
    {
        internal OpenChannelListQuery()
        {
        }
    }
}
