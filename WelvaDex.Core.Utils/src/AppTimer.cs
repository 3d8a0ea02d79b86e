/*
 * Runs an optional callback on the Xamarin.Forms device timer, once or repeatedly, and lets
 * pending runs be cancelled. Each Start ties its ticks to the current cancellation source. Stop
 * retires that source, so those ticks end at their next firing.
 */
using System;
using System.Threading;
using Xamarin.Forms;

namespace WelvaDex.Core.Utils
{
	public class AppTimer : IDisposable
	{
		readonly TimeSpan timespan;
		readonly Action callback;
		readonly bool periodicRun;

		CancellationTokenSource cancellationToken;

		public AppTimer(TimeSpan timespan) : this(timespan, null, false) { }
		public AppTimer(TimeSpan timespan, bool periodicRun) : this(timespan, null, periodicRun) { }

		public AppTimer(TimeSpan timespan, Action callback) : this(timespan, callback, false) { }

		public AppTimer(TimeSpan timespan, Action callback, bool periodicRun)
		{
			this.timespan = timespan;
			this.callback = callback;
			this.periodicRun = periodicRun;

			cancellationToken = new CancellationTokenSource();
		}

		public void Dispose()
		{
			Stop();

			cancellationToken?.Dispose();
		}

		public void Start()
		{
			var token = cancellationToken;
			Xamarin.Forms.Device.StartTimer(timespan, () => method(token));
		}

		public void Stop()
		{
			// The new source is swapped in before the old one is cancelled. A later Start gets a
			// live source, while every earlier run sees its own source cancelled.
			Interlocked.Exchange(ref cancellationToken, new CancellationTokenSource()).Cancel();
		}

		protected virtual bool method(CancellationTokenSource token)
		{
			if (token.IsCancellationRequested)
				return false;

			callback?.Invoke();

			return periodicRun;
		}
	}
}
