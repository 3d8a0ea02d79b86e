/*
 * Event data carrying an error message, set once at construction and read-only afterward.
 */
using System;

namespace WelvaDex.Core.Audio
{
	public class ErrorEventArgs : EventArgs
	{
		public ErrorEventArgs(string message)
		{
			Message = message;
		}

		public string Message { get; private set; }
	}
}
