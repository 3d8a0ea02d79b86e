using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using WelvaDex.Core;
using WelvaDex.Data.Api.Services;
using WelvaDex.Stubs.Android.Platform;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelvaDex.Tests
{
    /// <summary>
    /// The device's platform and the server stand-in, set up once for all tests; the server runs
    /// in this process on a free loopback port, and what it prints is kept to read its links.
    /// </summary>
    public static class Env
    {
        public static readonly string Url;
        static readonly StringBuilder printed = new StringBuilder();

        class Tee : StringWriter
        {
            public override void WriteLine(string value) { lock (printed) printed.AppendLine(value); }
        }

        static Env()
        {
            Host.SetUpPlatform(Path.Combine(Path.GetTempPath(), "welvadex-tests-" + Guid.NewGuid().ToString("N")));
            Console.SetOut(new Tee());
            var app = WelvaDex.Stubs.Server.Program.Create(new[] { "--urls", "http://127.0.0.1:0" });
            app.StartAsync().Wait();
            Url = WelvaDex.Stubs.Server.Program.BaseUrl(app);
            WelvaDex.Stubs.Android.Start.PointAt(Url);
            _ = WelvaDex.Core.Application.Current;
        }

        /// <summary>
        /// Makes sure the platform and the server are up before a service is built.
        /// </summary>
        public static void Ready() { }

        /// <summary>
        /// An e-mail no account has yet.
        /// </summary>
        public static string NewEmail(string prefix = "u") => $"{prefix}{Guid.NewGuid():N}@example.org";

        public static string Printed { get { lock (printed) return printed.ToString(); } }

        /// <summary>
        /// Opens the last confirmation link the server printed for this e-mail.
        /// </summary>
        public static async Task ConfirmAsync(string email)
        {
            var link = Regex.Matches(Printed, @"confirmation link[^\n]*?(http\S+)").Cast<Match>()
                .Select(m => m.Groups[1].Value).Last(l => l.Contains(Uri.EscapeDataString(email)));
            using (var client = new HttpClient())
                (await client.GetAsync(link)).EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Creates and confirms an account, signs it in and makes its token the session's.
        /// </summary>
        public static async Task<string> SignUpAsync(string email, string password = "secret-1")
        {
            var auth = new AuthService();
            Assert.True(await auth.RegisterAccount(email, "Ann", email.Split('@')[0], password));
            await ConfirmAsync(email);
            return Use((await auth.TryAuthorizeAsync(email, password)).Token);
        }

        public static string Use(string token)
        {
            Session.Current.SetAuthorizationValues(token, DateTime.Now.AddHours(1));
            return token;
        }
    }
}
