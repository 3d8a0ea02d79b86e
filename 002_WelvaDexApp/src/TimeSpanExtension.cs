using System;
using System.Text;

namespace WelvaDex.App
{

    public static class TimeSpanExtension
    {

        public static string ToHumanDisplay(this TimeSpan timeSpan)
        {
            var displayBuilder = new StringBuilder();
            if (timeSpan.TotalDays > 0)
                displayBuilder.AppendFormat("{0} day{1}", timeSpan.TotalDays, timeSpan.TotalDays > 1 ? "s" : "");
            if (timeSpan.TotalHours > 0)
            {
                appendComma(ref displayBuilder);
                displayBuilder.AppendFormat("{0} hour{1}", timeSpan.TotalHours, timeSpan.TotalHours > 1 ? "s" : "");
            }
            if (timeSpan.TotalMinutes > 0)
            {
                appendComma(ref displayBuilder);
                displayBuilder.AppendFormat("{0} min", timeSpan.TotalMinutes);
            }
            if (timeSpan.TotalSeconds > 0)
            {
                appendComma(ref displayBuilder);
                displayBuilder.AppendFormat("{0} s", timeSpan.TotalSeconds);
            }
            if (timeSpan.TotalMilliseconds > 0)
            {
                appendComma(ref displayBuilder);
                displayBuilder.AppendFormat("{0} ms", timeSpan.TotalMilliseconds);
            }

            return timeSpan.ToString();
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
