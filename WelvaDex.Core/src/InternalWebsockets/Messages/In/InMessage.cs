/*
 * Base for incoming websocket messages; each concrete subclass names the Path it answers to
 * through EventName. A frame is read in three steps: GetEventName pulls the Path,
 * GetTypeFromEventName finds the matching subclass, and FromPayload deserializes into it.
 */
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace WelvaDex.Core.InternalWebsockets.Messages.In
{
    public abstract class InMessage : MessageBase
    {
        public abstract string EventName { get; }

        /// <summary>
        /// Returns null when no subclass matches or when neither Payload nor Data exists; Payload
        /// wins when both are present. Json.NET's ToString gives the text of a string token and the
        /// JSON of an object, so both shapes deserialize.
        /// </summary>
        public static InMessage FromPayload(string message)
        {
            var inMessageType = GetTypeFromEventName(message);
            if (inMessageType == null)
            {
                return null;
            }

            var res = JObject.Parse(message);
            if (!res.ContainsKey(PAYLOAD_ENTRY) && !res.ContainsKey(DATA_ENTRY))
            {
                return null;
            }

            var data = string.Empty;
            if (!res.ContainsKey(PAYLOAD_ENTRY) && res.ContainsKey(DATA_ENTRY))
            {
                data = res[DATA_ENTRY].ToString();
            }
            else
            {
                data = res[PAYLOAD_ENTRY].ToString();
            }

            return JsonConvert.DeserializeObject(data, inMessageType) as InMessage;
        }

        /// <summary>
        /// Creates a throwaway instance of every concrete subclass to read its EventName, so each
        /// subclass needs a public parameterless constructor. For example, Path
        /// 'notifytopicmemberremoved' matches NotifyTopicMemberRemoved because the comparison
        /// ignores case. A frame without a Path matches nothing and yields null.
        /// </summary>
        public static Type GetTypeFromEventName(string message) => Assembly.GetAssembly(typeof(InMessage))
                                                                           .GetTypes()
                                                                           .Where(t =>
                                                                               t.IsClass && !t.IsAbstract &&
                                                                               t.IsSubclassOf(typeof(InMessage)))
                                                                           .FirstOrDefault(t =>
                                                                               ((InMessage)Activator.CreateInstance(t))
                                                                               .EventName.ToLower() ==
                                                                               GetEventName(message)?.ToLower());

        public static string GetEventName(string message)
        {
            var res = JObject.Parse(message);
            if (!res.ContainsKey(PATH_ENTRY))
            {
                return null;
            }

            return res[PATH_ENTRY].ToString();
        }
    }
}
