/*
 * Event data giving a request id and the moment recognition began for that request.
 */
using System;

namespace WelvaDex.Core.Transcription.Events.Client
{
    public class RecognitionBeginEventArgs : IdentifiedEventArgs
    {
        public DateTime Begin { get; private set; }

        public RecognitionBeginEventArgs(string requestId, DateTime begin) : base(requestId)
        {
            Begin = begin;
        }
    }
}
