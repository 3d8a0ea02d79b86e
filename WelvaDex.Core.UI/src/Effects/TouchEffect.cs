/*
 * Declares a routing effect that forwards raw touch events to shared code, and the event data
 * those events carry. OnTouchAction raises TouchAction with the element as sender, and with no
 * subscribers the call does nothing. Capture is a plain flag stored on the effect instance.
 */
using System;
using Xamarin.Forms;

namespace WelvaDex.Core.UI.Effects
{
	public class TouchEffect : RoutingEffect
    {
		public const string TOUCH_EFFECT_NAME = "touchEffect";
		/// <summary>
		/// Resolves to "WelvaDex.touchEffect". Platform code must register the effect under this ID.
		/// </summary>
		const string TOUCH_EFFECT_ID = Constants.APP_EFFECTS_NAMESPACE + "." + TOUCH_EFFECT_NAME;

        public event EventHandler<TouchActionEventArgs> TouchAction;

        public bool Capture { get; set; }

        public TouchEffect() : base(TOUCH_EFFECT_ID)
        {
        }
		public void OnTouchAction(Element element, TouchActionEventArgs args)
		{
			TouchAction?.Invoke(element, args);
		}
	}

    public class TouchActionEventArgs : EventArgs
    {
        /// <summary>
        /// Values are fixed at construction, because the private setters are used only here.
        /// </summary>
        public TouchActionEventArgs(long id, TouchActionType type, Point location, bool isInContact)
        {
            Id = id;
            Type = type;
            Location = location;
            IsInContact = isInContact;
        }

        public long Id { private set; get; }
        public TouchActionType Type { private set; get; }
        public Point Location { private set; get; }
        public bool IsInContact { private set; get; }
    }

}
