/*
 * Tells whether code runs on Android's main thread and dispatches actions to that thread.
 */
using System;
using WelvaDex.Core.Utils.Device;
using Android.OS;

namespace WelvaDex.Droid.Utils.Device
{
    public class ThreadManager : IThreadManager
    {
        public bool IsUIThread
        {
            get
            {
                // Looper.IsCurrentThread exists from API 23 (M); older versions compare the
                // calling thread's looper with the main looper.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    return Looper.MainLooper.IsCurrentThread;
                }
                else
                {
                    return Looper.MyLooper() == Looper.MainLooper;
                }

            }
        }

        public void PerformOnMainThread(Action action)
        {
            if (IsUIThread)
            {
                // On the UI thread the action runs at once, before this method returns; from other
                // threads it is queued on the main looper and runs later.
                action();
            }
            else
            {
                var handler = new Handler(Looper.MainLooper);
                handler.Post(action);
            }
        }
    }
}
