/*
 * Keeps the screen awake by holding one static full wake lock: PreventSleep(true) creates and
 * acquires it when none is held, and PreventSleep(false) releases and clears it. Because the field
 * is static, every instance shares the lock, and calling twice with the same argument does nothing
 * the second time.
 */
using PowerManager = Android.OS.PowerManager;
using WelvaDex.Core.Utils.Device;
using CrossCurrentActivity = Plugin.CurrentActivity.CrossCurrentActivity;
using Plugin.CurrentActivity;

namespace WelvaDex.Droid.Utils.Device
{
    public class DeviceSleep : IDeviceSleep
    {
        private const string LOCK_NAME = "TALSAVEX:LOCK_SCREEN_SLEEP";

        private static PowerManager.WakeLock _wakeLock;

        public void PreventSleep(bool prevent)
        {
            // Without a power service, the call returns and the lock state stays as it was.
            var powerManager = CrossCurrentActivity.Current.AppContext.GetSystemService(Android.App.Application.PowerService) as PowerManager;
            if (powerManager == null)
            {
                return;
            }

            if (!prevent)
            {
                if (_wakeLock == null)
                {
                    return;
                }

                _wakeLock.Release();
                _wakeLock = null;
            }
            else
            {
                if (_wakeLock != null)
                {
                    return;
                }

                // A null result leaves the field null, so the next PreventSleep(true) tries again.
                _wakeLock = powerManager.NewWakeLock(Android.OS.WakeLockFlags.Full, LOCK_NAME);
                if (_wakeLock == null)
                {
                    return;
                }

                _wakeLock.Acquire();
            }
        }
    }
}
