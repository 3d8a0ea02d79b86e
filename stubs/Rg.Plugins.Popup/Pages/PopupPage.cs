// Stand-in for package Rg.Plugins.Popup: a page shown above the app's pages by PopupNavigation.
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations.Base;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(BaseAnimation), typeof(PopupPage));

        /// <summary>
        /// Whether a tap on the area around the popup closes it.
        /// </summary>
        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        /// <summary>
        /// How the popup enters and leaves; kept for the host, which draws no motion.
        /// </summary>
        public BaseAnimation Animation
        {
            get => (BaseAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        /// <summary>
        /// Called by the host when the area around the popup is tapped: removes the popup when
        /// CloseWhenBackgroundIsClicked allows it and it is still on the stack. True if it closed.
        /// </summary>
        public async Task<bool> SendBackgroundClick()
        {
            if (!CloseWhenBackgroundIsClicked || !PopupNavigation.Instance.PopupStack.Contains(this))
                return false;

            await PopupNavigation.Instance.RemovePageAsync(this);
            return true;
        }
    }
}
