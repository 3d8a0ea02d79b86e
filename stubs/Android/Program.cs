// Stands in for the Android device: sets up the platform, starts the app against the server stand-in and shows it as text.
using System;
using WelvaDex.Stubs.Android.Devices;
using WelvaDex.Stubs.Android.Platform;
using WelvaDex.Stubs.Android.Renderer;

namespace WelvaDex.Stubs.Android
{
    public static class Program
    {
        private const string USAGE = "usage: WelvaDex.Stubs.Android --server http://127.0.0.1:PORT [--data DIR] [--audio FILE.wav] [--notification JSON]\n"
                                   + "  (or the environment: WELVADEX_SERVER, WELVADEX_DATA, WELVADEX_AUDIO; WELVADEX_OFFLINE=1 starts without a connection)";

        public static int Main(string[] args)
        {
            string server = Environment.GetEnvironmentVariable("WELVADEX_SERVER");
            string data = Environment.GetEnvironmentVariable("WELVADEX_DATA");
            string audio = Environment.GetEnvironmentVariable("WELVADEX_AUDIO");
            string notification = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--server": server = args[i + 1]; break;
                    case "--data": data = args[i + 1]; break;
                    case "--audio": audio = args[i + 1]; break;
                    case "--notification": notification = args[i + 1]; break;
                    default: Console.Error.WriteLine(USAGE); return 2;
                }
            }

            if (string.IsNullOrWhiteSpace(server) || args.Length % 2 != 0)
            {
                Console.Error.WriteLine(USAGE);
                return 2;
            }

            Host.SetUpPlatform(string.IsNullOrWhiteSpace(data) ? null : data);
            // Setting WELVADEX_OFFLINE to 1 forces the connectivity plugin's IsConnected to false;
            // on a device that value follows the actual network.
            if (Environment.GetEnvironmentVariable("WELVADEX_OFFLINE") == "1")
                ((Plugin.Connectivity.ConnectivityImplementation)Plugin.Connectivity.CrossConnectivity.Current).IsConnected = false;
            GroupVoiceInteraction.AudioFile = string.IsNullOrWhiteSpace(audio) ? null : System.IO.Path.GetFullPath(audio);
            Console.WriteLine($"[device] data in {Host.DataFolder}, server {server}");

            var screen = new Screen { SwallowBack = Start.SwallowBack };
            Start.Run(server, notification);
            new Terminal(screen, Console.In, Console.Out).Run();
            return 0;
        }
    }
}
