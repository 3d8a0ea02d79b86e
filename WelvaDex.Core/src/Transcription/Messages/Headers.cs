/*
 * Parses and builds the text header block of transcription socket messages. The constructor pulls
 * Path, X-RequestId, X-Timestamp and Content-Type out of a received message with case-insensitive
 * regular expressions. When the message has no timestamp, the current UTC time is filled in. Make
 * writes the same four headers for outgoing messages, taking the path string from the PathName
 * attribute on a PathKind value. PathNameAttribute maps in both directions between PathKind values
 * and those strings.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace WelvaDex.Core.Transcription.Messages
{
    public class Headers
    {
        public enum PathKind
        {
            /// <summary>
            /// Carries no PathName, so GetPathName returns null for it and GetEnum returns it for
            /// any unknown path string.
            /// </summary>
            none = 0,
            [PathName("audio")]
            Audio,
            [PathName("speech.config")]
            SpeechConfig,
            [PathName("speech.startDetected")]
            SpeechStartDetected,
            [PathName("speech.endDetected")]
            SpeechEndDetected,
            [PathName("speech.hypothesis")]
            SpeechHypothesis,
            [PathName("speech.phrase")]
            SpeechPhrase,
            [PathName("turn.start")]
            TurnStart,
            [PathName("turn.end")]
            TurnEnd,
            [PathName("telemetry")]
            Telemetry
        }

        /// <summary>
        /// Each pattern captures everything after the colon up to that line's CRLF, so a space
        /// after the colon stays in the captured value.
        /// </summary>
        private const string regExpRequestId = @"X-RequestId:(.*)\r\n";
        private const string regExpContentType = @"Content-Type:(.*)\r\n";
        private const string regExpPath = @"Path:(.*)\r\n";
        private const string regExpTimestamp = @"X-Timestamp:(.*)\r\n";

        public string Path { get; private set; }
        public string RequestID { get; private set; }
        public string TimeStamp { get; private set; }
        public string ContentType { get; private set; }

        public Headers(string message)
        {
            Path = getValue(regExpPath, message);
            RequestID = getValue(regExpRequestId, message);
            TimeStamp = getValue(regExpTimestamp, message, DateTimeToISO8601(DateTime.UtcNow));
            ContentType = getValue(regExpContentType, message);
        }

        /// <summary>
        /// Regex.Split puts a capturing group's text into its result. For "Path:turn.end\r\n..."
        /// the array holds the text before the match, then "turn.end", then the rest, so index 1 is
        /// the value of the first match. With no match, Split returns one element and defaultValue
        /// is used.
        /// </summary>
        private string getValue(string regExp, string message, string defaultValue = null)
        {
            var match = Regex.Split(message, regExp, RegexOptions.IgnoreCase);
            return (match.Length > 1)
                    ? match[1]
                    : defaultValue;
        }

        public static string Make(PathKind path, string requestId, string contentType)
        {
            // The block opens with CRLF and ends each header with CRLF; TextMessage adds one more
            // CRLF, leaving a blank line before the body.
            StringBuilder sb = new StringBuilder("\r\n");
            // For PathKind.none, GetPathName gives null, so the line is written as "Path: " with
            // nothing after it.
            sb.Append("Path: " + PathNameAttribute.GetPathName(path) + "\r\n");
            sb.Append("Content-Type: " + contentType + "\r\n");
            sb.Append("X-Timestamp: " + DateTimeToISO8601(DateTime.UtcNow) + "\r\n");
            sb.Append("X-RequestId: " + requestId + "\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// Builds the timestamp by hand with invariant digits: the year is unpadded and the other
        /// fields are padded to two digits. For example, 5000000 ticks past the second divide to
        /// 50000 and print as ".50000".
        /// </summary>
        private static string DateTimeToISO8601(DateTime date)
        {
            // The fraction is five digits taken from the date's own sub-second ticks, in units of
            // ten microseconds.
            return string.Format(
                "{0}-{1}-{2}T{3}:{4}:{5}.{6}Z",
                date.Year,
                PadLeft(date.Month),
                PadLeft(date.Day),
                PadLeft(date.Hour),
                PadLeft(date.Minute),
                PadLeft(date.Second),
                (date.Ticks % TimeSpan.TicksPerSecond / 100).ToString("D5", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Prefixes one zero below 10, so 7 becomes "07" and 12 stays "12"; the date parts passed
        /// here are never negative.
        /// </summary>
        private static string PadLeft(int number)
        {
            if (number >= 10)
            {
                return number.ToString(CultureInfo.InvariantCulture);
            }

            return $"0{number}";
        }
    }

    /// <summary>
    /// Ez a nem örökölhető attribútum használható egy enumererációs konstansra, hogy igazi string alapú nevet
    /// tudjunk társítani hozzá, és ez alapján ki tudjuk keresni, és vissza tudjuk adni az enumerációs értéket.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    sealed class PathNameAttribute : Attribute
    {
        #region Public Properties

        /// <summary>
        /// Névérték.
        /// </summary>
        public string Value { get; private set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="v">Megnevezés.</param>
        public PathNameAttribute(string v)
        {
            Value = v;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Egy enumerációhoz, enumerációs értéke tartozó nevének lekérdezése.
        /// </summary>
        /// <param name="path">Enumerációs érték.</param>
        /// <returns>Név, vagy NULL, ha nem létezik.</returns>
        public static string GetPathName(Headers.PathKind path)
        {
            PathNameAttribute attribute = GetAttribute<PathNameAttribute>(path);

            return attribute?.Value;
        }

        /// <summary>
        /// A paraméterül kapott név alapján keres egy adott enumerációs értéket.
        /// </summary>
        /// <param name="message">Enumerációs névérték.</param>
        public static Headers.PathKind GetEnum(string message)
        {
            // Compares lowercased names, so "Speech.Phrase" finds SpeechPhrase. A value with no
            // attribute maps to an empty string, and a null message throws when it is lowered.
            foreach (Headers.PathKind e in Enum.GetValues(typeof(Headers.PathKind)))
            {
                string path = GetAttribute<PathNameAttribute>(e)?.Value.ToLower() ?? "";
                if (path == message.ToLower())
                {
                    return e;
                }
            }

            return Headers.PathKind.none;
        }

        #endregion Public Methods

        #region Private Methods

        private static T GetAttribute<T>(Enum enumValue) where T : Attribute
        {
            // Looks up the enum field by its name; a value with no named member, such as a cast
            // integer, finds no field and yields null.
            MemberInfo memInfo = enumValue.GetType().GetRuntimeField(enumValue.ToString());
            if (memInfo == null)
            {
                return null;
            }

            return memInfo.GetCustomAttributes(typeof(T), false).FirstOrDefault() as T;
        }

        #endregion Private Methods
    }
}
