/*
 * Wraps another HttpContent so that, while it is written to the request stream, a Progress event
 * reports how many bytes have gone out so far. The constructor copies the inner content's headers.
 * The serialize step copies the inner stream in bufferSize chunks on a thread-pool task. Disposing
 * the wrapper also disposes the inner content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace WelvaDex.Core.REST
{
    public class ProgressStreamContent : HttpContent
    {
        private const Int32 defaultBufferSize = 4096;

        private HttpContent content;
        private Int32 bufferSize;

        /// <summary>
        /// Streamelés visszahívó esemény.
        /// </summary>
        public event EventHandler<DownloadStateEventArgs> Progress;

        public ProgressStreamContent(HttpContent content) : this(content, defaultBufferSize)
        {

        }

        public ProgressStreamContent(HttpContent content, Int32 bufferSize)
        {
            if (bufferSize <= 0)
            {
                throw new ArgumentOutOfRangeException("bufferSize");
            }

            this.content = content ?? throw new ArgumentNullException("content");
            this.bufferSize = bufferSize;

            // A new HttpContent starts with no headers, so copying the inner ones keeps values
            // such as Content-Type on the request.
            foreach (KeyValuePair<string, IEnumerable<string>> keyValuePair in content.Headers)
            {
                Headers.Add(keyValuePair.Key, keyValuePair.Value);
            }
        }

        protected override Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            return Task.Run(async () =>
            {
                Byte[] buffer = new Byte[bufferSize];
                Int64 size;
                // Total comes from the inner Content-Length; when that header is absent,
                // TryComputeLength leaves it at 0.
                TryComputeLength(out size);
                Int32 uploaded = 0;

                using (Stream sinput = await content.ReadAsStreamAsync())
                {
                    while (true)
                    {
                        
                        Int32 length = sinput.Read(buffer, 0, buffer.Length);
                        if (length <= 0)
                        {
                            break;
                        }

                        uploaded += length;

                        // Raised before each chunk is written, with a running total: 10000 bytes
                        // through a 4096 buffer give Current 4096, 8192, then 10000 when each read
                        // fills the buffer. Handlers run on the pool thread started by Task.Run.
                        Progress?.Invoke(this, new DownloadStateEventArgs()
                        {
                            Total = size,
                            Current = uploaded
                        });

                        stream.Write(buffer, 0, length);
                        stream.Flush();
                    }
                        stream.Flush();
                }
            });
        }

        protected override bool TryComputeLength(out Int64 length)
        {
            // Reports false when the inner length is missing, so chunked transfer is used.
            length = content.Headers.ContentLength.GetValueOrDefault();
            return content.Headers.ContentLength.HasValue;
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                content.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
