// Stands in for the Android device's touch screen and lifecycle: reads the person's commands (or a script) and prints the screen after each.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using WelvaDex.Core.Push;
using WelvaDex.Stubs.Android.Devices;
using WelvaDex.Stubs.Android.Platform;
using Xamarin.Forms;

namespace WelvaDex.Stubs.Android.Renderer
{
    public class Terminal
    {
        public const string HELP = "commands: show | type N text | tap N | hold N | back | wait \"text\" | sleep | resume | offline | online | deny P | allow P | push <notification json> | quit";

        private readonly Screen screen;
        private readonly TextReader input;
        private readonly TextWriter output;
        private readonly object gate = new object();
        private TaskCompletionSource<string> question;
        private bool asleep;
        private string lastScreen = string.Empty;

        public Terminal(Screen screen, TextReader input, TextWriter output)
        {
            this.screen = screen;
            this.input = input;
            this.output = output;
        }

        /// <summary>
        /// Questions of the device (an account, a file) are answered by the next line read.
        /// </summary>
        private Task<string> Ask(string text)
        {
            lock (gate)
            {
                question?.TrySetResult(null);
                question = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
                output.WriteLine($"? {text}");
                return question.Task;
            }
        }

        /// <summary>
        /// Until quit or the end of the input: each line is echoed, run on the main thread, then
        /// the screen is printed once the main thread is idle.
        /// </summary>
        public void Run()
        {
            Host.Ask = Ask;
            output.WriteLine(HELP);
            Print();
            string line;
            while ((line = input.ReadLine()) != null)
            {
                output.WriteLine($"> {line}");
                TaskCompletionSource<string> answer;
                lock (gate)
                {
                    answer = question;
                    question = null;
                }

                if (answer != null)
                {
                    answer.TrySetResult(line);
                }
                else
                {
                    var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 0)
                        continue;
                    if (parts[0] == "quit")
                        break;

                    string message;
                    try
                    {
                        // wait "text": the person waits, up to a minute, until the screen shows the text.
                        var awaited = parts[0] == "wait" ? line.Trim().Substring(4).Trim().Trim('"') : null;
                        var watch = System.Diagnostics.Stopwatch.StartNew();
                        while (awaited != null && !MainThread.Invoke(screen.Show).Contains(awaited) && watch.Elapsed.TotalSeconds < 60)
                            System.Threading.Thread.Sleep(250);
                        message = awaited == null ? MainThread.Invoke(() => Execute(parts, line.Trim())) : null;
                    }
                    catch (Exception ex)
                    {
                        message = ex.Message;
                    }

                    if (message != null)
                        output.WriteLine($"! {message}");
                }

                Print();
            }

            if (!asleep)
                MainThread.Invoke(() => Application.Current?.SendSleep());
        }

        private void Print()
        {
            MainThread.WaitUntilIdle();
            output.Write(lastScreen = MainThread.Invoke(screen.Show));
            lock (gate)
            {
                if (question != null)
                    output.WriteLine("? (answer expected on the next line)");
            }
        }

        private string Execute(string[] parts, string line)
        {
            int Number() => parts.Length > 1 && int.TryParse(parts[1], out var n) ? n : Find();
            // A view may also be named by a quoted piece of its line: tap "SIGN_IN", type "EMAIL" text.
            int Find()
            {
                var quoted = System.Text.RegularExpressions.Regex.Match(line, "^\\S+ \"([^\"]*)\" ?(.*)$");
                if (!quoted.Success)
                    return -1;
                parts = new[] { parts[0], parts[1], quoted.Groups[2].Value };
                var found = System.Text.RegularExpressions.Regex.Match(lastScreen, "^\\s*(\\d+)\\..*" + System.Text.RegularExpressions.Regex.Escape(quoted.Groups[1].Value), System.Text.RegularExpressions.RegexOptions.Multiline);
                return found.Success ? int.Parse(found.Groups[1].Value) : -1;
            }
            switch (parts[0])
            {
                case "show":
                    return null;
                case "tap":
                    return screen.Tap(Number());
                case "hold":
                    return screen.Hold(Number());
                case "type":
                    var field = Number();
                    return screen.Type(field, parts.Length > 2 ? parts[2] : string.Empty);
                case "back":
                    return screen.Back();
                case "sleep":
                    if (asleep)
                        return "already asleep";
                    asleep = true;
                    Application.Current?.SendSleep();
                    return null;
                case "resume":
                    if (!asleep)
                        return "not asleep";
                    asleep = false;
                    Application.Current?.SendResume();
                    return null;
                case "offline":
                case "online":
                    // Set on the main thread, where the platform's broadcast receiver raises ConnectivityChanged.
                    ((ConnectivityImplementation)CrossConnectivity.Current).IsConnected = parts[0] == "online";
                    return null;
                case "deny":
                case "allow":
                    // The user's answer to the permission's system dialog, from now on.
                    PermissionsImplementation.Current.SetPermissionStatus(Enum.Parse<Permission>(parts[1], true), parts[0] == "allow" ? PermissionStatus.Granted : PermissionStatus.Denied);
                    return null;
                case "push":
                    return Push(line.Substring(4).Trim());
                default:
                    return HELP;
            }
        }

        /// <summary>
        /// A push arriving: in the foreground the app receives it; in the background it goes to
        /// the tray, and the person opening it brings the app back with it.
        /// </summary>
        private string Push(string json)
        {
            var notification = PushNotification.FromJson(json);
            var manager = (PushNotifications)Notification.CurrentManager;
            if (!asleep)
            {
                manager.Receive(notification);
                return null;
            }

            output.WriteLine($"[tray] {notification.Title}: {notification.Message} (opened)");
            manager.Open(notification);
            asleep = false;
            Application.Current?.SendResume();
            return null;
        }
    }
}
