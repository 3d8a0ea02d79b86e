/*
 * Reads chat rooms from the API, returning null whenever the response is unsuccessful, so callers
 * cannot tell a missing room from a failed request.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using WelvaDex.Data.Models;
using WelvaDex.Data.Source;

namespace WelvaDex.Data.Api.Services
{
	public class ChatServices : ServiceBase, IChatService
	{
        //GET
        private const string CHATROOM_WITH_USER = "chatrooms/with/{0}";
        private const string CHATROOM_USER = "chatrooms/{0}";


        /// <summary>
        /// Looks up the room shared with a group user, by that user's id in "chatrooms/with/{id}".
        /// </summary>
        public async Task<ChatRoom> GetChatroomWithUser(long groupUserId)
        {
            var response = await GetAsync<ChatRoom>(string.Format(CHATROOM_WITH_USER, groupUserId))
                .ConfigureAwait(false);

            if (response.IsSuccess)
                return response.Data;

            return null;
        }

        /// <summary>
        /// Fills "chatrooms/{0}" with the group id, despite the constant's name.
        /// </summary>
        public async Task<IEnumerable<ChatRoom>> GetChatrooms(long groupId)
		{
            var response = await GetAsync<ChatRoomCollection>(string.Format(CHATROOM_USER, groupId))
                .ConfigureAwait(false);

            if (response.IsSuccess)
                return response.Data;

            return null;
        }
	}
}
