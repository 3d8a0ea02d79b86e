/*
 * Android platform effect that marks the underlying view long-clickable and forwards each long
 * click to LongPressEffect.LongPressAction for the attached Forms element. The attached flag makes
 * OnAttached and OnDetached return early when called twice in a row, so the handler is added at
 * most once and removed only after it was added.
 */
using System.ComponentModel;
using WelvaDex.Core.UI.Effects;
using Android.Content;
using Android.Views;
using Xamarin.Forms;
using XFView = Xamarin.Forms.View;
using EventArgs = System.EventArgs;

namespace WelvaDex.Droid.UI.Effects
{
    public class AndroidLongPressEffect : Xamarin.Forms.Platform.Android.PlatformEffect
    {
        bool attached;
        
        public static void Init()
        {

        }

        protected override void OnAttached()
        {
            if (attached)
            {
                return;
            }
            try
            {
                // Uses the native control when present, otherwise the container view.
                var control = Control ?? Container;
                control.LongClickable = true;
                control.LongClick += Element_LongClick;
            }
            finally
            {
                // Set in finally, so a throwing subscription still marks the effect attached and
                // blocks a second attempt.
                attached = true;
            }
        }

        protected override void OnDetached()
        {
            if (!attached)
            {
                return;
            }

            try
            {
                var control = Control ?? Container;
                control.LongClickable = true;
                control.LongClick -= Element_LongClick;
            }
            finally
            {
                // Cleared even when unsubscribing throws, so a later OnAttached can subscribe
                // again.
                attached = false;
            }


        }

        void Element_LongClick(object sender, global::Android.Views.View.LongClickEventArgs e)
        {
            LongPressEffect.LongPressAction(Element);
        }
    }
}
