/*
 * Lets a KeyboardMask box take the place of the soft keyboard. It listens to the main activity's
 * keyboard service. On show, it takes the keyboard's height and becomes visible. On hide, it
 * collapses to zero height and is hidden. In both cases it then calls the mask's matching
 * callback.
 */
using WelvaDex.Core.UI.Controls;
using WelvaDex.Droid.UI.Controls;
using WelvaDex.Droid.UI.Keyboard;
using global::Android.Content;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using static WelvaDex.Droid.Utils.DimensionConverterHelper;

[assembly: ExportRenderer(typeof(KeyboardMask), typeof(KeyboardMaskRenderer))]
namespace WelvaDex.Droid.UI.Controls {
  public class KeyboardMaskRenderer : BoxRenderer {
    private bool init = false;
    public KeyboardMaskRenderer(Context context) : base(context) {}
    protected override void OnElementChanged(ElementChangedEventArgs<BoxView> e) {
      base.OnElementChanged(e);
      if (Element == null) return;
      var mainActivity = CrossCurrentActivity.Current.Activity as MainActivity;
      if(mainActivity == null) return;
      try {
        // Handlers from an earlier element change are removed first, so each keyboard event
        // reaches this renderer only once.
        if(init) {
          mainActivity.KeyboardService.Show -= KeyboardService_Show;
          mainActivity.KeyboardService.Hide -= KeyboardService_Hide;
          init = false;
        }
        mainActivity.KeyboardService.Show += KeyboardService_Show;
        mainActivity.KeyboardService.Hide += KeyboardService_Hide;
      } finally {
        init = true;
      }
    }

    private void KeyboardService_Show(object sender, KeyboardEventArgs e) {
      if(Element == null) return;
      // The keyboard height arrives in pixels and is converted to dp.
      Element.HeightRequest = ConvertPixelsToDp(e.KeyboardHeight);
      Element.IsVisible = true;
      (Element as KeyboardMask).OnShowKeyboard?.Invoke();
    }

    private void KeyboardService_Hide(object sender, KeyboardEventArgs e) {
      if(Element == null) return;
      Element.HeightRequest = 0;
      Element.IsVisible = false;
      (Element as KeyboardMask).OnHideKeyboard?.Invoke();
    }
  }
}
