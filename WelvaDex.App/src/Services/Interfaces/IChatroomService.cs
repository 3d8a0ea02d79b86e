/*
 * Declares async lookups of the chat room with one group user and of all chat rooms in a group.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using WelvaDex.Data.Models;

namespace WelvaDex.App.Services.Interfaces
{
    public interface IChatroomService : IServiceBase
    {
        Task<ChatRoom> GetChatroomWithUser(long groupUserId);
        Task<IEnumerable<ChatRoom>> GetChatrooms(long groupId);
    }
}
