using System;
using System.Threading;
using System.Threading.Tasks;

namespace WelvaDex.Core.Utils
{
	/// <summary>
	/// Keeps repeating while the task's result is true; the periodicRun flag is not used here.
	/// </summary>
	public class AppTimerFromResult : AppTimer
	{
		readonly Task<bool> booleanCallback;

		public AppTimerFromResult(TimeSpan timespan) : base(timespan) { }

		public AppTimerFromResult(TimeSpan timespan, Task<bool> callback) : base(timespan)
		{
			this.booleanCallback = callback;
		}

		protected override bool method(CancellationTokenSource token)
		{
			if (token.IsCancellationRequested)
				return false;

			// Blocks until the task completes, and the same completed task answers every tick.
			return booleanCallback.GetAwaiter().GetResult();
		}
	}
}
