/*
 * Event data giving a request id and the moment recognition ended for that request.
 */
using System;

namespace WelvaDex.Core.Transcription.Events.Client
{
    public class RecognitionEndEventArgs : IdentifiedEventArgs
    {
        public DateTime End { get; private set; }

        public RecognitionEndEventArgs(string requestId, DateTime end) : base(requestId)
        {
            End = end;
        }
    }
}
