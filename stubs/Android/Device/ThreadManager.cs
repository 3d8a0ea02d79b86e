// Stands in for the Android device's thread manager (WelvaDex.Droid ThreadManager): the main-thread queue of this host.
using System;
using WelvaDex.Core.Utils.Device;
using WelvaDex.Stubs.Android.Platform;

namespace WelvaDex.Stubs.Android.Devices
{
    public class ThreadManager : IThreadManager
    {
        public bool IsUIThread => MainThread.IsMainThread;

        /// <summary>
        /// Runs inline on the main thread, otherwise posts to it.
        /// </summary>
        public void PerformOnMainThread(Action action)
        {
            if (IsUIThread)
                action();
            else
                MainThread.Post(action);
        }
    }
}
