/*
 * Publishes keyboard Show and Hide events for an Android activity. KeyboardServiceBase holds the
 * events and raises them through InvokeShow and InvokeHide; KeyboardService overrides the event
 * accessors so that the first subscription to either event registers a GlobalLayoutListener, given
 * this service, on the activity's decor view. The listener is registered once and stays registered
 * when handlers are removed.
 */
using System;
using Android.App;
using Android.Views;

namespace WelvaDex.Droid.UI.Keyboard
{
    public class KeyboardEventArgs : EventArgs
    {
        public bool IsVisible { get; private set; }
        public int KeyboardHeight { get; private set; }

        /// <summary>
        /// InvokeHide uses this form, so Hide events carry a KeyboardHeight of 0.
        /// </summary>
        public KeyboardEventArgs(bool isVisible) : this(isVisible, 0)
        {
        }

        public KeyboardEventArgs(bool isVisible, int keyboardHeight)
        {
            IsVisible = isVisible;
            KeyboardHeight = keyboardHeight;
        }
    }

    public abstract class KeyboardServiceBase : IKeyboardService
    {
        public virtual event EventHandler<KeyboardEventArgs> Show;
        public virtual event EventHandler<KeyboardEventArgs> Hide;

        public void InvokeHide()
        {
            Hide?.Invoke(this, new KeyboardEventArgs(false));
        }

        public void InvokeShow(int height)
        {
            Show?.Invoke(this, new KeyboardEventArgs(true, height));
        }
    }

    public class KeyboardService : KeyboardServiceBase
    {
        private readonly Activity activity;
        private GlobalLayoutListener listener;

        public KeyboardService(Activity activity)
        {
            this.activity = activity;
        }

        void initListener()
        {
            // Repeated subscriptions hit this guard, so the decor view never gets a second
            // listener from this service.
            if (listener != null)
                return;
            listener = new GlobalLayoutListener(this);
            activity.Window.DecorView.ViewTreeObserver.AddOnGlobalLayoutListener(listener);
        }

        public override event EventHandler<KeyboardEventArgs> Show
        {
            add
            {
                // The handler is stored before the listener is registered, so it is already in
                // place when the listener first raises an event.
                base.Show += value;
                initListener();
            }
            remove { base.Show -= value; }
        }

        public override event EventHandler<KeyboardEventArgs> Hide
        {
            add
            {
                base.Hide += value;
                initListener();
            }
            remove { base.Hide -= value; }
        }
    }
}
