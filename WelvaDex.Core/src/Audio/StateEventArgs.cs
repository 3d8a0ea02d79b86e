/*
 * Event data reporting whether a stream became active or inactive.
 */
using System;
namespace WelvaDex.Core.Audio
{
	public class StateEventArgs : EventArgs
	{
		public StateEventArgs(bool isActive)
		{
			IsActive = isActive;
		}

		public bool IsActive { get; private set; }
	}
}
