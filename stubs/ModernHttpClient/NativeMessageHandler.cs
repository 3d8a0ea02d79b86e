// Stand-in for package modernhttpclient: the platform's HTTP handler, here the .NET one.
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
        public NativeMessageHandler()
        {
        }
    }
}
