/*
 * Gives access to the platform's UI thread, resolved through DependencyService.
 */
using System;

namespace WelvaDex.Core.Utils.Device
{
	public interface IThreadManager
	{
		bool IsUIThread { get; }
		void PerformOnMainThread(Action action);
	}

	public static class ThreadManagerFactory
	{
		public static IThreadManager Get()
		{
			return Xamarin.Forms.DependencyService.Get<IThreadManager>();
		}

		/// <summary>
		/// Resolves the manager again on every call and passes it the action to run on the main
		/// thread.
		/// </summary>
		public static void ExecuteOnMainThread(Action action)
		{
			Get().PerformOnMainThread(action);
		}
	}
}
