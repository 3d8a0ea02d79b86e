// Stand-in for package Plugin.Share: the share sheet, handing each message to CrossShare.ShareHandler.
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share
{
    public class ShareImplementation : IShare
    {
        /// <summary>
        /// True once the message was handed over; false when there is no handler.
        /// </summary>
        public Task<bool> Share(ShareMessage message)
        {
            var handler = CrossShare.ShareHandler;
            if (handler == null)
                return Task.FromResult(false);

            handler(message);
            return Task.FromResult(true);
        }
    }
}
