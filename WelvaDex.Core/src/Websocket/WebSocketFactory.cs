/*
 * Returns a new platform IWebSocketClient on every call, since NewInstance bypasses
 * DependencyService's shared instance.
 */
using Xamarin.Forms;

namespace WelvaDex.Core.Websocket
{
    public class WebSocketFactory
    {
        public static IWebSocketClient GetNew() => DependencyService.Get<IWebSocketClient>(DependencyFetchTarget.NewInstance);
    }
}
