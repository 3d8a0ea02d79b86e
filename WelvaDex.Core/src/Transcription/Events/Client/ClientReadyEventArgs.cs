/*
 * Event data with no fields; the event being raised is the whole signal.
 */
using System;

namespace WelvaDex.Core.Transcription.Events.Client
{
    public class ClientReadyEventArgs : EventArgs
    {
    }
}
