/*
 * Notification model built from push data: the title and message come from private fields set by
 * the factory methods, and ExtraData comes from parsing the talsavex JSON into a
 * TalsaVexDataWrapper. FromRemoteMessage reads a Firebase RemoteMessage's data map, while
 * FromValues takes the same three pieces as plain strings.
 */
using WelvaDex.Core.Utils.Notifications;
using WelvaDex.Core.Utils.Notifications.Data;
using Firebase.Messaging;
using Newtonsoft.Json;

namespace WelvaDex.Droid.Utils.Notifications.Models
{
    public class GCMNotification : NotificationBase
    {
        private string message;
        private string title;

        public override string Message => message;

        public override string Title => title;

        /// <summary>
        /// Silent means no extra data and a null or blank title and message; a push carrying only a
        /// talsavex payload is not silent.
        /// </summary>
        public override bool IsSilentNotification => ExtraData == null && string.IsNullOrWhiteSpace(Message) && string.IsNullOrWhiteSpace(Title);

        /// <summary>
        /// Missing body, title or talsavex keys become null; a present talsavex value is parsed as JSON.
        /// </summary>
        internal static GCMNotification FromRemoteMessage(RemoteMessage remoteMessage)
        {
            return new GCMNotification
            {
                message = remoteMessage.Data.ContainsKey("body") ? remoteMessage.Data["body"] : null,
                title = remoteMessage.Data.ContainsKey("title") ? remoteMessage.Data["title"] : null,
                ExtraData = !remoteMessage.Data.ContainsKey("talsavex") ? null : GetTalsaVexDataWrapper(remoteMessage.Data["talsavex"])
            };
        }

        internal static GCMNotification FromValues(string title, string message, string data)
        {
            return new GCMNotification
            {
                message = message,
                title = title,
                ExtraData = GetTalsaVexDataWrapper(data)
            };
        }

        /// <summary>
        /// Null, empty or whitespace input gives null without parsing; malformed JSON makes
        /// DeserializeObject throw.
        /// </summary>
        internal static TalsaVexDataWrapper GetTalsaVexDataWrapper(string data)
        {
            return
                string.IsNullOrWhiteSpace(data) ? null : JsonConvert.DeserializeObject<TalsaVexDataWrapper>(data);
        }
    }
}
