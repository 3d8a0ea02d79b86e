/*
 * Collects raw audio pushed from a SIP conference into a byte list and hands it out in blocks
 * through Broadcast. PushData appends chunks and first flushes the collected bytes when the next
 * chunk would take the total past 8192 bytes. Stop flushes whatever remains and clears Active,
 * while Start replaces the list with an empty one and sets Active. The format is fixed at 16 kHz,
 * mono, 16-bit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvaDex.Core.Audio
{
    public class SIPAudioStream : IStream
    {
        private bool _active;
        private List<byte> byteArray;
        private readonly int bufferSize = 8192;
        private int currentLength = 0;

        public event EventHandler<BroadcastEventArgs> Broadcast;
        public event EventHandler<StateEventArgs> StateChanged;
        public event EventHandler<ErrorEventArgs> Error;
        public event EventHandler<EventArgs> StartStream;
        public event EventHandler<EventArgs> StopStream;

        public bool Active => this._active;

        public bool Start()
        {
            try
            {
                this.byteArray = new List<byte>();
                return true;
            }
            finally
            {
                this._active = true;
            }
        }

        public void Stop(bool immediate = false)
        {
            try
            {
                // The null-conditional count skips the broadcast when no list exists yet or it
                // holds no bytes.
                if (this.byteArray?.Count > 0)
                {
                    this.Broadcast?.Invoke(this, new BroadcastEventArgs(this.byteArray.ToArray()));
                }
            }
            finally
            {
                this._active = false;
            }
        }

        /// <summary>
        /// Push data to the send audio stream. If the buffer is
        /// filled, then send stream
        /// </summary>
        /// <param name="data">data to push on buffer</param>
        /// <param name="dataLength">data length</param>
        public void PushData(byte[] data, int dataLength)
        {
            if (this.byteArray == null)
                this.byteArray = new List<byte>();

            // Example: with 8000 bytes held, a 320-byte chunk gives 8320, which is over 8192, so
            // the 8000 bytes are broadcast and the chunk starts a new block. A total of exactly
            // 8192 does not flush.
            if (this.currentLength + dataLength > this.bufferSize)
            {
                this.Broadcast?.Invoke(this, new BroadcastEventArgs(this.byteArray.ToArray()));
                this.byteArray = new List<byte>();
                currentLength = 0;
            }

            // Only the first dataLength bytes are appended, and currentLength grows by the same
            // amount.
            this.byteArray.AddRange(data.Take(dataLength));
            this.currentLength += dataLength;
        }

        public int SampleRate => 16000;
        public int ChannelCount => 1;
        public int BitsPerSample => 16;
    }
}
