/*
 * Makes every MasterDetailPage open its master pane from the right edge. After the base renderer
 * builds its layout, the private _masterLayout field is read by reflection. Its layout params are
 * then replaced with DrawerLayout params that keep the old sizes but set right gravity.
 */
using global::Android.Content;
using global::Android.Views;
using global::Android.Support.V4.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;
using System.Reflection;

[assembly: ExportRenderer(typeof(MasterDetailPage), typeof(WelvaDex.Droid.UI.Controls.RightMasterPageRenderer))]
namespace WelvaDex.Droid.UI.Controls {
  public class RightMasterPageRenderer : MasterDetailPageRenderer {
    public RightMasterPageRenderer(Context context) : base(context) {}
    protected override void OnElementChanged(VisualElement oldElement, VisualElement newElement) {
      base.OnElementChanged(oldElement, newElement);
      FieldInfo profileField = this.GetType().BaseType.GetField("_masterLayout", BindingFlags.NonPublic | BindingFlags.Instance);
      var masterView = (ViewGroup)profileField.GetValue(this);
      masterView.LayoutParameters = new DrawerLayout.LayoutParams(masterView.LayoutParameters) { Gravity = (int)GravityFlags.Right };
    }
  }
}
