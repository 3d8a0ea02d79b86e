/*
 * Models a chat room with its messages, its group and its members.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace WelvaDex.Data.Models
{
    public class ChatRoomCollection : List<ChatRoom>, IModelBase
    { }

    public class ChatRoom : ModelBase
    {
        /// <summary>
        /// The JSON key stays ConfCallNumber while the code uses SIPCallNumber.
        /// </summary>
        [JsonProperty("ConfCallNumber")]
        public string SIPCallNumber { get; set; }
        public IEnumerable<Message> Messages { get; set; }
        public Group Group { get; set; }
        public IEnumerable<TopicMember> Members { get; set; }
    }
}
