namespace WelvaDex.Core.Utils.Notifications.Data
{
	/// <summary>
	/// The "kind" number of a notification, as the server sends it.
	/// </summary>
	public enum Kind
	{
		messageInTopic = 1,
		inviteInTopic = 2,
		NewGroupMember = 3
	}
}
