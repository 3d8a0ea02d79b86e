/*
 * Notification event data plus an Identifier, which defaults to an empty string when the
 * constructor omits it.
 */
using WelvaDex.Core.Utils.Notifications;

namespace WelvaDex.Core.Push.Events
{
    public class ReponseEventArgs : NotificationEventArgs
    {
        /// <value>The identifier.</value>
        public string Identifier { get; }

        public ReponseEventArgs(NotificationBase notification, string identifier = "") : base(notification)
        {
            Identifier = identifier;
        }
    }
}
