/*
 * Wraps the chat data service to fetch the chatroom shared with one group member and the rooms of
 * a group. Any exception is turned into a null result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WelvaDex.Data.Models;
using WelvaDex.Data.Source;
using WelvaDex.App.Services.Interfaces;

namespace WelvaDex.App.Services
{
    public class ChatroomService : ServiceBase<IChatService>, IChatroomService
    {
        public async Task<ChatRoom> GetChatroomWithUser(long groupUserId)
        {
            try
            {
                return await service.GetChatroomWithUser(groupUserId).ConfigureAwait(false);
            }
            catch
            {
                // Callers must treat null as "no room or failure". ChatroomViewModel maps it to
                // chatroom id 0.
                return null;
            }
        }

        public async Task<IEnumerable<ChatRoom>> GetChatrooms(long groupId)
        {
            try
            {
                return await service.GetChatrooms(groupId).ConfigureAwait(false);
            }
            catch
            {
                return null;
            }
        }
    }
}
