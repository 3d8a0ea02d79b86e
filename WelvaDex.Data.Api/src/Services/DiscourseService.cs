using System;
using System.Net.Http;
using System.Threading.Tasks;
using WelvaDex.Core.REST;
using WelvaDex.Core.Utils.Device;
using WelvaDex.Data.Source;
using Newtonsoft.Json;

namespace WelvaDex.Data.Api.Services
{
    public class DiscourseService : RESTServiceBase, IFeedbackService
    {
        /// <summary>
        /// Re-reads the forum endpoint from settings on each access.
        /// </summary>
        static string DISCOURSE_WELVADEX_URL => Core.Settings.ForumServiceEndpoint;

        public DiscourseService() : base(DISCOURSE_WELVADEX_URL, "application/json")
        {

        }

        /// <summary>
        /// Posts feedback to "posts.json". The title gets a local timestamp suffix in "yy-MM-dd
        /// HH-mm-ss" form, which keeps repeated titles distinct. Any failure is swallowed, so
        /// callers never learn whether the post was made.
        /// </summary>
        public async Task SendFeedback(string title, string message, bool anonymous)
        {
            try
            {
                await PostAsync("posts.json", new DiscoursePostRequest()
                {
                    Title = title + " - " + DateTime.Now.ToString("yy-MM-dd HH-mm-ss"),
                    Message = message,
                    Anonymous = anonymous
                });
            }
            catch
            { }
        }

    }
}
