using WelvaDex.Data.Models;

namespace WelvaDex.Data.Api.Requests.Topic
{
    /// <summary>
    /// A locked topic is a private one.
    /// </summary>
    public class CreateTopicRequest
    {
        public long GroupId { get; set; }
        public string Name { get; set; }
        public bool Locked { get; set; }
    }

    /// <summary>
    /// The e-mails are sent as emails[0], emails[1], and so on.
    /// </summary>
    public class InviteUsersOnTopicRequest
    {
        public string[] Emails { get; set; }
        public bool AsOwner { get; set; }
    }

    public class RenameTopicRequest
    {
        public string Name { get; set; }
    }

    public class EditTopicRequest
    {
        public string Summary { get; set; }
        public bool Locked { get; set; }
    }

    public class UpdateTopicSummaryRequest
    {
        public string Summary { get; set; }
    }

    public class LockTopicRequest
    {
        public bool Locked { get; set; }
    }

    public class ChangeTopicStateRequest
    {
        public TopicState State { get; set; }
    }

    /// <summary>
    /// Id is the topic member id.
    /// </summary>
    public class ChangeTopicUserRoleRequest
    {
        public long Id { get; set; }
        public UserRole NewRole { get; set; }
    }
}
