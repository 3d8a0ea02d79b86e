/*
 * Renders EntryNoBorder entries as a bare Android text field, with no background and no margins or
 * padding.
 */
using WelvaDex.Core.UI.Controls;
using WelvaDex.Droid.UI.Controls;
using global::Android.Content;
using global::Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using App = Xamarin.Forms.Application;
using static WelvaDex.Droid.Utils.DimensionConverterHelper;

[assembly: ExportRenderer(typeof(EntryNoBorder), typeof(EntryNoBorderRenderer))]
namespace WelvaDex.Droid.UI.Controls {
  public class EntryNoBorderRenderer : EntryRenderer {
    public EntryNoBorderRenderer(Context context) : base(context) {}
    protected override void OnElementChanged(ElementChangedEventArgs<Entry> e) {
      base.OnElementChanged(e);

      if (Control == null) return;

      // Removes Underline
      Control.Background = null;

      // The margins are copied onto MarginLayoutParams so they can be zeroed, then applied to both
      // the renderer and the native control. The renderer's own padding is cleared as well.
      var lp = new global::Android.Views.ViewGroup.MarginLayoutParams(Control.LayoutParameters);

      lp.SetMargins(0, 0, 0, 0);
      LayoutParameters = lp;
      Control.LayoutParameters = lp;
      Control.SetPadding(0, 0, 0, 0);

      SetPadding(0, 0, 0, 0);
    }
  }
}
