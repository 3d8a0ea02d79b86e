using System;
using Newtonsoft.Json;

namespace WelvaDex.Data.Models
{
    public class Message : ModelBase, ITimelineObject
    {
        public string Content { get; set; }
        public bool Deleted { get; set; }
        public Media Attachment { get; set; }

        /// <summary>
        /// JSON field "topicMemberAuthor" maps to Author; keep the attribute when renaming.
        /// </summary>
        [JsonProperty("topicMemberAuthor")]
        public TopicMember Author { get; set; } // il s'agit du user WelvaDex qui a mis le message
        /// <summary>
        /// Used by the timeline to place the message among topic events.
        /// </summary>
        public DateTime ObjectDate { get; set; }
    }
}
