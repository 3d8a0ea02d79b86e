/*
 * Contract for a live audio source. Start and Stop toggle Active, audio arrives as byte blocks
 * through Broadcast, and SampleRate, ChannelCount and BitsPerSample describe the raw format of
 * those bytes.
 */
using System;

namespace WelvaDex.Core.Audio
{
    public interface IStream
    {
        event EventHandler<BroadcastEventArgs> Broadcast;
        event EventHandler<StateEventArgs> StateChanged;
        event EventHandler<ErrorEventArgs> Error;
        event EventHandler<EventArgs> StartStream;
        event EventHandler<EventArgs> StopStream;

        bool Active { get; }
        bool Start();               
        void Stop(bool immediate = false);

        // The stream configuration.
        int SampleRate { get; }
        int ChannelCount { get; }
        int BitsPerSample { get; }
    }
}
