/*
 * Android platform effect that makes the underlying view clickable and forwards each click to
 * ClassicPressEffect.ClassicPressAction for the attached Forms element. The attached flag makes
 * repeated OnAttached calls return early, so the click handler is subscribed at most once, and
 * OnDetached removes it only after it was added.
 */
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Xamarin.Forms;
using XFView = Xamarin.Forms.View;
using EventArgs = System.EventArgs;
using WelvaDex.Core.UI.Effects;

namespace WelvaDex.Droid.UI.Effects
{
    public class AndroidClassicPressEffect : Xamarin.Forms.Platform.Android.PlatformEffect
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
                // The native control is used when the renderer has one; otherwise the container
                // view takes the click.
                var control = Control ?? Container;
                control.Clickable = true;
                control.Click += Element_Click;
            }
            finally
            {
                // Set in finally, so the effect counts as attached even when the subscription
                // throws, and a later OnAttached does not try again.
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
                control.Clickable = false;
                control.Click -= Element_Click;
            }
            finally
            {
                // Cleared even if unsubscribing throws, so a later OnAttached can subscribe again.
                attached = false;
            }


        }

        void Element_Click(object sender, System.EventArgs e)
        {
            ClassicPressEffect.ClassicPressAction(Element);
        }
    }
}
