/*
 * Incoming message for Path 'UserService.GetActiveGroupUsers', the same path
 * GetActiveGroupUsersMessage sends; Json.NET fills ActiveGroupUsers.
 */
using System.Collections.Generic;
using WelvaDex.Core.InternalWebsockets.Models;

namespace WelvaDex.Core.InternalWebsockets.Messages.In.Users
{
    public class GetActiveGroupUppers : InMessage
    {
        public override string EventName => "UserService.GetActiveGroupUsers";

        public IEnumerable<RealtimeGroupUser> ActiveGroupUsers { get; set; }
    }
}
