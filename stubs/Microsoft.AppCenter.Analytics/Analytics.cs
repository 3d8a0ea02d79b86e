// Stand-in for package Microsoft.AppCenter.Analytics: events kept in memory and noted on the console.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        private static readonly List<(string Name, IDictionary<string, string> Properties)> events = new List<(string Name, IDictionary<string, string> Properties)>();

        /// <summary>
        /// The events tracked so far, oldest first.
        /// </summary>
        public static IReadOnlyList<(string Name, IDictionary<string, string> Properties)> TrackedEvents
        {
            get
            {
                lock (events)
                    return events.ToArray();
            }
        }

        /// <summary>
        /// Sends nothing, unlike App Center: only stores a copy of the event and prints it to
        /// standard error.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var copy = properties == null ? null : new Dictionary<string, string>(properties);
            lock (events)
                events.Add((name, copy));

            var text = copy == null ? string.Empty : " " + string.Join(", ", copy.Select(p => $"{p.Key}={p.Value}"));
            System.Console.Error.WriteLine($"[Analytics] {name}{text}");
        }
    }
}
