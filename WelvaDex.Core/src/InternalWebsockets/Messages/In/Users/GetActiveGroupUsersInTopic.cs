/*
 * Incoming message for Path 'UserService.GetActiveGroupUsersInTopic', the path
 * GetActiveGroupUsersInTopicMessage sends; Json.NET fills ActiveGroupUsers.
 */
using System.Collections.Generic;
using WelvaDex.Core.InternalWebsockets.Models;

namespace WelvaDex.Core.InternalWebsockets.Messages.In.Users
{
    public class GetActiveGroupUsersInTopic : InMessage
    {
        public override string EventName => "UserService.GetActiveGroupUsersInTopic";

        public IEnumerable<RealtimeGroupUser> ActiveGroupUsers { get; set; }
    }
}
