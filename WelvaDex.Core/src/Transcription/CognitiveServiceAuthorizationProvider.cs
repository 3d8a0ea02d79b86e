using System.Threading.Tasks;
using WelvaDex.Core.Websocket;

namespace WelvaDex.Core.Transcription
{
    /// <summary>
    /// Gives the speech client the token the session received for the speech service.
    /// </summary>
    public class CognitiveServiceAuthorizationProvider : IAuthorizationProvider
    {
        private readonly string token;

        public CognitiveServiceAuthorizationProvider(string token)
        {
            this.token = token;
        }

        public Task<string> GetAuthorizationTokenAsync() => Task.FromResult(token);
    }
}
