/*
 * Event data for a topic switch, carrying the previous and the new topic identifiers, both fixed
 * at construction.
 */
using System;
namespace WelvaDex.Core.Events.Session
{
    public class TopicChangedEventArgs : EventArgs
    {
        public TopicChangedEventArgs(long oldTopicId, long newTopicId)
        {
            this.OldTopicId = oldTopicId;
            this.NewTopicId = newTopicId;
        }

        public long OldTopicId { get; private set; }

        public long NewTopicId { get; private set; }
    }
}
