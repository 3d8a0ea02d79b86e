/*
 * Shows in-app messages as a Snackbar on the current activity's content view. The two shorter
 * overloads build a NotificationOptions and pass it to the full one, which applies the background
 * and text colors, up to five text lines, the dismiss time, optional top placement and an optional
 * Go action before showing the snackbar. Any exception while building or showing it is caught, and
 * the message is not shown.
 */
using System;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using WelvaDex.Core.UI.Messaging;
using Xamarin.Forms.Platform.Android;

namespace WelvaDex.Droid.UI.Messaging
{
    public class AndroidInternalNotification : IInternalNotification
    {
        public void ShowNotification(string message)
        {
            ShowNotification(message, new NotificationOptions());
        }

        public void ShowNotification(string message, NotificationAnimation animation)
        {
            ShowNotification(message, new NotificationOptions { AnimationKind = animation });
        }

        public void ShowNotification(string message, NotificationOptions options)
        {
            View view = ((Android.App.Activity)MainActivity.Current).Window.DecorView.FindViewById(Android.Resource.Id.Content);
            try
            {
                var snackBar = Android.Support.Design.Widget.Snackbar.Make(view, message, Android.Support.Design.Widget.Snackbar.LengthLong);
                snackBar.View.SetBackgroundColor(options.BackgroundColor.ToAndroid());
                // The text view is found by the support library's snackbar_text id; if it is not
                // found, the text color and line limit are skipped.
                var textView = snackBar.View.FindViewById<TextView>(Resource.Id.snackbar_text);
                textView?.SetTextColor(options.TextColor.ToAndroid());
                textView?.SetMaxLines(5);
                // This replaces the LengthLong given to Make; a DimissTime of 3 seconds becomes
                // 3000 ms.
                snackBar.SetDuration((int)options.DimissTime.TotalMilliseconds);

                if(options.Position == NotificationPostion.Top)
                {
                    // Top gravity moves the snackbar from its default bottom position; the cast
                    // expects the snackbar view's layout parameters to be FrameLayout ones.
                    var marginParams = snackBar.View.LayoutParameters as FrameLayout.LayoutParams;
                    marginParams.Gravity = GravityFlags.Top;
                    snackBar.View.LayoutParameters = marginParams;
                }

                if (options.OnTapAction != null)
                {
                    snackBar.SetAction("Go", v => 
                    {
                        // The snackbar is dismissed before the caller's action runs.
                        snackBar.Dismiss();
                        options.OnTapAction.Invoke();
                    });
                }

                snackBar.Show();
            }
            catch (Exception ex)
            {
                var s = ex.ToString();
            }
        }
    }
}
