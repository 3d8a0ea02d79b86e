using System;
using System.Threading;
using System.Threading.Tasks;

namespace WelvaDex.Core.Utils
{
	/// <summary>
	/// Keeps repeating while the callback's result is true; the periodicRun flag is not used here.
	/// </summary>
	public class AppTimerFromResult : AppTimer
	{
		readonly Func<Task<bool>> booleanCallback;

		public AppTimerFromResult(TimeSpan timespan) : base(timespan) { }

		public AppTimerFromResult(TimeSpan timespan, Func<Task<bool>> callback) : base(timespan)
		{
			this.booleanCallback = callback;
		}

		protected override bool method(CancellationTokenSource token)
		{
			if (token.IsCancellationRequested)
				return false;

			// Each tick runs the callback again and blocks until its task completes.
			return booleanCallback().GetAwaiter().GetResult();
		}
	}
}
