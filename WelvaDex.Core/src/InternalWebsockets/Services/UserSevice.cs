/*
 * Static shortcuts that each build one outgoing user message and send it through the session's
 * InternalWebsocketClient. Awaiting them only waits for SendMessageAsync, which may connect first
 * and drops the message when no connection opens. Completion therefore does not prove delivery.
 */
using System.Threading.Tasks;
using WelvaDex.Core.InternalWebsockets.Messages.Out.Users;

namespace WelvaDex.Core.InternalWebsockets.Services
{
    public static class UserSevice{
        public static async Task SetCurrentTopicAsync(long topicId)
        {
            await Application.Current.Session.InternalWebsocketClient.SendMessageAsync(new SetCurrentTopic
            {
                CurrentTopicId = topicId
            });
        }

        public static async Task ResetCurrentTopicAsync()
        {
            await Application.Current.Session.InternalWebsocketClient.SendMessageAsync(new ResetCurrentTopicMessage());
        }

        public static async Task ChangeMicrophoneState(bool active)
        {
            await Application.Current.Session.InternalWebsocketClient.SendMessageAsync(new ChangeMicrophoneState
            {
                MicrophoneIsActive = active
            });
        }
        /// <summary>
        /// The reply is not returned here; it arrives as an incoming GetActiveGroupUsersInTopic
        /// message for listeners registered with On.
        /// </summary>
        public static async Task GetUppersInCurrentTopic()
        {
            await Application.Current.Session.InternalWebsocketClient.SendMessageAsync(new GetActiveGroupUsersInTopicMessage());
        }

        public static async Task GetActiveGroupUsers()
        {
            await Application.Current.Session.InternalWebsocketClient.SendMessageAsync(new GetActiveGroupUsersMessage());
        }
    }
}
