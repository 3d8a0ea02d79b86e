// Stands in for the Android device's snackbar (WelvaDex.Droid AndroidInternalNotification): prints the toast; the renderer shows it with its "Go" action while it lasts.
using System;
using WelvaDex.Core.UI.Messaging;

namespace WelvaDex.Stubs.Android.Devices
{
    public class InternalNotification : IInternalNotification
    {
        /// <summary>
        /// The toast on screen, if any, and until when.
        /// </summary>
        public static (string Message, NotificationOptions Options, DateTime Until)? Current { get; private set; }

        public void ShowNotification(string message)
            => ShowNotification(message, new NotificationOptions());

        public void ShowNotification(string message, NotificationAnimation animation)
            => ShowNotification(message, new NotificationOptions { AnimationKind = animation });

        public void ShowNotification(string message, NotificationOptions options)
        {
            Current = (message, options, DateTime.UtcNow + options.DimissTime);
            Console.WriteLine($"[toast] {message?.Replace("\r\n", " / ")}");
        }

        /// <summary>
        /// The toast still shown, or null once its time is over.
        /// </summary>
        public static (string Message, NotificationOptions Options, DateTime Until)? Shown
            => Current is { } toast && toast.Until > DateTime.UtcNow ? toast : null;

        /// <summary>
        /// The "Go" action: dismisses the toast, then runs its tap action.
        /// </summary>
        public static bool Go()
        {
            var action = Shown?.Options.OnTapAction;
            Current = null;
            action?.Invoke();
            return action != null;
        }
    }
}
