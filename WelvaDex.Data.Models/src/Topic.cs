/*
 * Models topics, their members and their events. A Topic lists its members by role in three
 * collections, and TopicWithFirstOwner adds an upper count and the first owner. TopicEvent is the
 * second timeline row type alongside Message, and TopicMember links a GroupUser to a topic role.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace WelvaDex.Data.Models
{
    public class TopicCollection : List<Topic>, IModelBase
    { }

    public class Topic : ModelBase
    {
        public string Name { get; set; }
        public int GroupId { get; set; }
        public TopicState State { get; set; }
        public string ConfCallNumber { get; set; }
        public bool Locked { get; set; }
        public string Summary { get; set; }
        public Media Picture { get; set; }
        /// <summary>
        /// Read from the JSON key isMember.
        /// </summary>
        [JsonProperty("isMember")]
        public bool IsMemberOf { get; set; }
        public IEnumerable<TopicMember> Owners { get; set; }
        public IEnumerable<TopicMember> Users { get; set; }
        public IEnumerable<TopicMember> Uppers { get; set; }

        public override string ToString()
        {
            // For Id 42 and IsMemberOf true this gives "TopicId : 42 / IsMember : True".
            return string.Format("TopicId : {0} / IsMember : {1}", Id.ToString(), IsMemberOf.ToString());
        }
    }

    public class TopicWithFirstOwnerCollection : List<TopicWithFirstOwner>, IModelBase
    { }

    public class TopicWithFirstOwner : Topic
    {
        public uint UppersCount { get; set; }
        public GroupUser FirstOwner { get; set; }
    }

    public class TopicEvent : ModelBase, ITimelineObject
    {
        /// <summary>
        /// Nullable, so an event may have no topic id.
        /// </summary>
        public long? TopicId { get; set; }
        public TopicEventKind Type { get; set; }
        public string AdditionalData { get; set; }
        public TopicMember TopicMember { get; set; }
        /// <summary>
        /// Implements ITimelineObject.ObjectDate, as Message also does.
        /// </summary>
        public DateTime ObjectDate { get; set; }
    }

    public class TopicMember : ModelBase
    {
        public TopicRoleKind Role { get; set; }
        public GroupUser GroupUser { get; set; }
    }

    /// <summary>
    /// Each number is set explicitly, so reordering the members keeps their serialized values.
    /// </summary>
    public enum TopicEventKind
    {
        none = 0,
        userJoin = 1,
        userLeft = 2,
        topicNameUpdated = 3,
        createTopic = 4,
        userConnect = 5,
        userDisconnect = 6,
        userInvited = 7
    }

    public enum TopicRoleKind
    {
        none = 0,
        owner = 1,
    }

    public enum TopicState
    {
        none = 0,
        sleeping = 1,
        stopped = 2
    }
}
