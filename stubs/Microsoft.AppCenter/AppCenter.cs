// Stand-in for package Microsoft.AppCenter: starts the diagnostic services; nothing is sent anywhere.
using System;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// Notes on the console which services start; the secret is not shown.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            var names = string.Join(", ", (services ?? new Type[0]).Where(s => s != null).Select(s => s.Name));
            Console.Error.WriteLine($"[AppCenter] started: {names}");
        }
    }
}
