using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace WelvaDex.Tests.Jobs
{
    /// <summary>
    /// Runs the device stand-in (the program of the start command) against the test's server,
    /// with a script on its standard input, and gives back what it printed.
    /// </summary>
    public class Phone
    {
        /// <summary>
        /// The first launch's walkthrough, to the sign-in page.
        /// </summary>
        public const string Walkthrough = "tap \"WLKTH_NEXT_BTN\"\ntap \"WLKTH_NEXT_BTN\"\ntap \"WLKTH_NEXT_BTN\"\ntap \"WLKTH_NEXT_BTN\"\ntap \"WLKTH_LETS_GO_BTN\"\n";

        /// <summary>
        /// The walkthrough, then the sign-in with e-mail and password of an account made with Env.SignUpAsync.
        /// </summary>
        public static string SignIn(string email) => Walkthrough
            + $"type \"LOGIN_EMAIL\" {email}\ntap \"LOGIN_SIGNIN\"\nwait \"LOGIN_PASSWD\"\ntype \"LOGIN_PASSWD\" secret-1\ntap \"LOGIN_SIGNIN_BUTTON\"\n";

        /// <summary>
        /// The sign-in, then group N of the group selector, until its timeline has loaded (its list shows then).
        /// </summary>
        public static string SignIn(string email, string group) => SignIn(email) + $"tap {group}\nwait \"TimelinePage ==\"\nwait \"[item 1]\"\n";

        /// <summary>
        /// What the device printed after the last command line starting so, up to the next command.
        /// </summary>
        public static string After(string shown, string command) => shown.Split("\n> ").Last(p => p.StartsWith(command));

        public string Data { get; } = Path.Combine(Path.GetTempPath(), "welvadex-phone-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Starts the device program on this phone's data, its standard streams redirected.
        /// </summary>
        public Process Start(params string[] args)
        {
            Env.Ready();
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "WelvaDex.Stubs.Android.dll"), "--server", Env.Url, "--data", Data })
                start.ArgumentList.Add(arg);
            foreach (var arg in args)
                start.ArgumentList.Add(arg);
            return Process.Start(start);
        }

        public string Run(string script, params string[] args)
        {
            using (var process = Start(args))
            {
                var error = process.StandardError.ReadToEndAsync();
                process.StandardInput.Write(script.Replace("\r", "") + "\nquit\n");
                process.StandardInput.Close();
                var output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(180000), "the device did not end");
                return output + error.Result;
            }
        }
    }

    /// <summary>
    /// The device program (as Phone runs it) driven line by line while the test acts; given an
    /// account, it signs in with its password and opens its first group's timeline.
    /// </summary>
    public sealed class LiveDevice : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();

        public LiveDevice(Phone phone)
        {
            process = phone.Start();
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        public LiveDevice(Phone phone, string email) : this(phone)
        {
            Send(Phone.Walkthrough + $"type \"LOGIN_EMAIL\" {email}\ntap \"LOGIN_SIGNIN\"");
            Until(s => s.Contains("LOGIN_PASSWD"));
            Send("type \"LOGIN_PASSWD\" secret-1\ntap \"LOGIN_SIGNIN_BUTTON\"");
            Until(s => s.Contains("GroupSelectorPage"));
            Send("tap 1");
            Until(s => s.Contains("WRITE_SOMETHING") && s.Contains("[item 1]"));
        }

        public string Printed { get { lock (output) return output.ToString(); } }

        public void Send(string lines)
        {
            process.StandardInput.Write(lines + "\n");
            process.StandardInput.Flush();
        }

        /// <summary>
        /// Shows the screen again until it satisfies the condition (at most a minute); gives it.
        /// </summary>
        public string Until(Func<string, bool> condition)
        {
            for (var deadline = DateTime.Now.AddMinutes(1); DateTime.Now < deadline; Thread.Sleep(300))
            {
                var from = Printed.Length;
                Send("show\nshow");
                string[] shown;
                while ((shown = Printed.Substring(from).Split("> show")).Length < 3 && DateTime.Now < deadline)
                    Thread.Sleep(50);
                if (shown.Length > 2 && condition(shown[1]))
                    return shown[1];
            }
            throw new Xunit.Sdk.XunitException("The device never showed it:\n" + Printed);
        }

        public void Dispose()
        {
            if (!process.HasExited)
                Send("quit");
            if (!process.WaitForExit(30000))
                process.Kill();
            process.Dispose();
        }
    }
}
