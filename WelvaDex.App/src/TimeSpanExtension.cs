/*
 * Builds a readable duration such as "1 day, 2 hours, 5 s" from a TimeSpan, writing each nonzero
 * component in turn and using appendComma to separate them.
 */
using System;
using System.Text;

namespace WelvaDex.App
{

    public static class TimeSpanExtension
    {

        public static string ToHumanDisplay(this TimeSpan timeSpan)
        {
            var displayBuilder = new StringBuilder();
            // Zero components are skipped, so 1 day and 5 seconds gives "1 day, 5 s" with no hours
            // or minutes.
            if (timeSpan.Days > 0)
                displayBuilder.AppendFormat("{0} day{1}", timeSpan.Days, timeSpan.Days > 1 ? "s" : "");
            if (timeSpan.Hours > 0)
            {
                appendComma(ref displayBuilder);
                displayBuilder.AppendFormat("{0} hour{1}", timeSpan.Hours, timeSpan.Hours > 1 ? "s" : "");
            }
            if (timeSpan.Minutes > 0)
            {
                appendComma(ref displayBuilder);
                displayBuilder.AppendFormat("{0} min", timeSpan.Minutes);
            }
            if (timeSpan.Seconds > 0)
            {
                appendComma(ref displayBuilder);
                displayBuilder.AppendFormat("{0} s", timeSpan.Seconds);
            }
            if (timeSpan.Milliseconds > 0)
            {
                appendComma(ref displayBuilder);
                displayBuilder.AppendFormat("{0} ms", timeSpan.Milliseconds);
            }

            // A zero span, or a negative one (whose components are all negative), writes nothing
            // and falls back to TimeSpan.ToString, for example "00:00:00".
            return displayBuilder.Length > 0 ? displayBuilder.ToString() : timeSpan.ToString();
        }

        /// <summary>
        /// Adds the ", " separator only after text has already been written, so the first part
        /// never gets a leading comma.
        /// </summary>
        private static void appendComma(ref StringBuilder stringBuilder)
        {
            if (stringBuilder.Length == 0)
                return;
            stringBuilder.Append(", ");
        }

    }
}
