/*
 * Models a notification whose payload is a serialized string in Data, with a read flag and a
 * message; GetNotificationData turns Data into a TalsaVexData.
 */
using System.Collections.Generic;
using WelvaDex.Core.Utils.Notifications.Data;

namespace WelvaDex.Data.Models
{
    public class NotificationCollection : List<Notification>, IModelBase
    { }

    public class Notification : ModelBase
    {
        public string Data { get; set; }
        public bool Read { get; set; }
        public string Message { get; set; }

        public override string ToString()
        {
            // Returns the raw serialized payload, not Message.
            return Data;
        }
        public TalsaVexData GetNotificationData()
        {
            return TalsaVexData.FromSerializedValue(Data);
        }
    }
}
