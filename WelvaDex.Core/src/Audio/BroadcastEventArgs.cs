/*
 * Event data wrapping a byte array of audio, set once at construction.
 */
using System;

namespace WelvaDex.Core.Audio
{
	public class BroadcastEventArgs : EventArgs
	{
		public BroadcastEventArgs(byte[] stream)
		{
			Stream = stream;
		}

		public byte[] Stream { get; private set; }
	}
}
