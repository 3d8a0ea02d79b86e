/*
 * Usage statistics for one group: an access count, a last access time, and a list of per-topic
 * entries counted the same way. Each Increment stamps DateTime.Now in local time and raises the
 * count by one, and IncrementTopic finds or creates the matching topic entry first. The
 * parameterless constructors exist for serialization and leave Topics null, which is why the topic
 * methods check for null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace WelvaDex.Core.History
{
    public class AccessHistory
    {
        public class TopicHistory
        {
            public long TopicId { get; set; }

            public long AccessCount { get; set; }

            public DateTime LastAccess { get; set; }

            public void Increment()
            {
                LastAccess = DateTime.Now;
                ++AccessCount;
            }

            [Obsolete("Only for serialization, do not use !", false)]
            [EditorBrowsable(EditorBrowsableState.Never)]
            public TopicHistory() { }

            public TopicHistory(long topicId)
            {
                TopicId = topicId;
                AccessCount = 0;
                LastAccess = DateTime.Now;
            }
        }

        public long GroupId { get; set; }

        public long AccessCount { get; set; }

        public DateTime LastAccess { get; set; }

        public IList<TopicHistory> Topics { get; set; }



        [Obsolete("Only for serialization, do not use !", false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public AccessHistory() { }

        public AccessHistory(long groupId)
        {
            this.GroupId = groupId;
            this.AccessCount = 0;
            this.LastAccess = DateTime.Now;
            Topics = new List<TopicHistory>();
        }

        public void RemoveTopic(long topicId)
        {
            if (Topics == null)
                return;

            // Rebuilds Topics as a new list that drops every entry with this id, including
            // duplicates.
            Topics = Topics.Where(x => x.TopicId != topicId).ToList();
        }

        public void Increment()
        {
            LastAccess = DateTime.Now;
            ++AccessCount;
        }

        public void IncrementTopic(long topicId)
        {
            if (Topics == null)
                Topics = new List<TopicHistory>();

            // Each call discards entries whose TopicId is zero or negative, and the filtered copy
            // replaces Topics at the end. Example: entries with ids 0 and 5 and a topicId of 5
            // leave only entry 5, with its count raised by one.
            var topics = Topics.Where(t => t.TopicId > 0).ToList();

            var historyEntry = topics.FirstOrDefault(th => th.TopicId == topicId);

            if (historyEntry == null)
            {
                topics.Add(historyEntry = new TopicHistory(topicId));
            }

            historyEntry.Increment();

            Topics = topics;
        }
    }
}
