/*
 * Creates a hidden, zero-height BoxView placed at the bottom of its layout, with settable keyboard
 * show and hide callbacks that this class never invokes.
 */
using System;
using Xamarin.Forms;

namespace WelvaDex.Core.UI.Controls
{
    public class KeyboardMask : BoxView
    {
        public Action OnShowKeyboard { get; set; }
        public Action OnHideKeyboard { get; set; }

        public KeyboardMask() : base()
        {
            this.HeightRequest = 0;
            this.VerticalOptions = LayoutOptions.EndAndExpand;
            this.IsVisible = false;
        }
    }
}
