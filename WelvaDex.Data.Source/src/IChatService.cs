/*
 * Async lookup of chat rooms: the room with one group user, or a group's rooms.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using WelvaDex.Data.Models;

namespace WelvaDex.Data.Source
{
    public interface IChatService : ISource
    {
        Task<ChatRoom> GetChatroomWithUser(long groupUserId);

        Task<IEnumerable<ChatRoom>> GetChatrooms(long groupId);
    }
}
