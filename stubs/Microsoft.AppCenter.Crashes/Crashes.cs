// Stand-in for package Microsoft.AppCenter.Crashes: errors kept in memory and noted on the console.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Crashes
{
    /// <summary>
    /// Errors are kept in memory and printed to the console here; App Center's Crashes sends them
    /// to its service and has no TrackedErrors list.
    /// </summary>
    public static class Crashes
    {
        private static readonly List<(Exception Exception, IDictionary<string, string> Properties)> errors = new List<(Exception Exception, IDictionary<string, string> Properties)>();

        /// <summary>
        /// The errors tracked so far, oldest first.
        /// </summary>
        public static IReadOnlyList<(Exception Exception, IDictionary<string, string> Properties)> TrackedErrors
        {
            get
            {
                lock (errors)
                    return errors.ToArray();
            }
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            var copy = properties == null ? null : new Dictionary<string, string>(properties);
            lock (errors)
                errors.Add((exception, copy));

            var text = copy == null ? string.Empty : " (" + string.Join(", ", copy.Select(p => $"{p.Key}={p.Value}")) + ")";
            Console.Error.WriteLine($"[Crashes] {exception?.GetType().Name}: {exception?.Message}{text}");
        }
    }
}
