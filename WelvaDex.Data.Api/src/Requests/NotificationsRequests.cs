namespace WelvaDex.Data.Api.Requests.Notifications
{
    /// <summary>
    /// The ids are sent as ids[0], ids[1], and so on.
    /// </summary>
    public class ReadNotificationsRequest
    {
        public long[] Ids { get; set; }
    }
}
