/*
 * Base for outgoing websocket messages. ToPayload wraps the subclass's JSON under Payload, beside
 * the Path taken from its MessageDefinitionAttribute.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelvaDex.Core.InternalWebsockets.Messages
{
    public abstract class MessageBase
    {
        protected const string PATH_ENTRY = "Path";
        protected const string PAYLOAD_ENTRY = "Payload";
        protected const string DATA_ENTRY = "Data";

        /// <summary>
        /// The Payload value is the object serialized to a string, so it is nested as text. For
        /// example, SetCurrentTopic with id 42 gives Path 'UserService.SetCurrentTopic' and Payload
        /// as the string {"CurrentTopicId":42}. A missing attribute is reported and yields null.
        /// </summary>
        public virtual string ToPayload()
        {
            try
            {
                var path = getPath();

                var res = new JObject
                {
                    [PATH_ENTRY] = path,
                    [PAYLOAD_ENTRY] = JsonConvert.SerializeObject(this),
                };

                return res.ToString();
            }
            catch (ArgumentNullException aex)
            {
                Application.Current.PropagateException(aex);
                return null;
            }
        }

        private string getPath()
        {
            // Get message path from dedicated attribute
            var path = GetType().GetTypeInfo().GetCustomAttribute<MessageDefinitionAttribute>();
            if (path == null || string.IsNullOrWhiteSpace(path.Path))
            {
                throw new ArgumentNullException($"Invalid message path ... Please add MessageDefinitionAttribute to {GetType().GetTypeInfo().FullName}");
            }

            return path.Path;
        }
    }
}
