/*
 * Parses one transcription service message into headers and a JSON body. Header values come from
 * Headers. The body is the text from the first opening brace to the last closing brace, and it is
 * deserialized into a requested type only when asked.
 */
using System;
using System.Text.RegularExpressions;
using WelvaDex.Core.Transcription.Messages;
using WelvaDex.Core.Utils.Serialization;

namespace WelvaDex.Core.Transcription
{
    public class MessageReader: IDisposable
    {
        private Headers headers;
        private string body;

        public Headers.PathKind Path => PathNameAttribute.GetEnum(headers?.Path);
        public string RequestID => headers?.RequestID;
        public string ContentType => headers?.ContentType;
        public string XTimeStamp => headers?.TimeStamp;

        public MessageReader(string message)
        {
            headers = new Headers(message);

            // The greedy single-line pattern captures from the first { to the last }, across line
            // breaks, and the capture group places that span at index 1 of the split. For example,
            // header text followed by {"a":1} splits into the header text, the JSON and an empty
            // tail. With no brace the body stays null.
            var splitHeaderAndBody = Regex.Split(message, @"(\{.*\})", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            body = splitHeaderAndBody.Length > 1 ? splitHeaderAndBody[1] : null;
        }

        /// <summary>
        /// Returns default for a message without a body rather than deserializing an empty string.
        /// </summary>
        public T GetBodyObject<T>()
        {
            if (string.IsNullOrEmpty(body))
            {
                return default(T);
            }
            return JSONSerializer.UnserializeObject<T>(body);
        }

        public void Dispose()
        {
            GC.SuppressFinalize(headers);
            GC.SuppressFinalize(this);
        }
    }
}
