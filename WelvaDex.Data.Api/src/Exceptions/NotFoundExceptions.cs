using WelvaDex.Core.REST.Exceptions;

namespace WelvaDex.Data.Api.Exceptions.CapturePack
{
    /// <summary>
    /// The server reported that the capture pack does not exist.
    /// </summary>
    public class CapturePackNotFoundException : BaseException
    {
        public CapturePackNotFoundException() : base("Capture pack not found")
        {
        }
    }
}

namespace WelvaDex.Data.Api.Exceptions.Group
{
    /// <summary>
    /// The server reported that the group does not exist.
    /// </summary>
    public class GroupNotFoundException : BaseException
    {
        public GroupNotFoundException() : base("Group not found")
        {
        }
    }
}

namespace WelvaDex.Data.Api.Exceptions.Message
{
    /// <summary>
    /// The server reported that the message does not exist.
    /// </summary>
    public class MessageNotFoundException : BaseException
    {
        public MessageNotFoundException() : base("Message not found")
        {
        }
    }
}

namespace WelvaDex.Data.Api.Exceptions.Topic
{
    /// <summary>
    /// The server reported that the topic does not exist.
    /// </summary>
    public class TopicNotFoundException : BaseException
    {
        public TopicNotFoundException() : base("Topic not found")
        {
        }
    }
}

namespace WelvaDex.Data.Api.Exceptions.User
{
    /// <summary>
    /// The server reported that the user (group or topic membership) does not exist.
    /// </summary>
    public class UserNotFoundException : BaseException
    {
        public UserNotFoundException() : base("User not found")
        {
        }
    }
}
