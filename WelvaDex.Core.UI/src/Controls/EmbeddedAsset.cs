/*
 * Displays an image from this assembly's embedded resources. The resource is chosen by the AssetID
 * bindable property, and setting a non-blank AssetID loads the matching resource into Source.
 */
using Xamarin.Forms;

namespace WelvaDex.Core.UI.Controls
{
    public class EmbeddedAsset : Image
    {
        /// <summary>
        /// Registered under the name "AssetID", which matches the CLR property. OneWay is the
        /// default binding mode, so the control never pushes changes back to a bound source.
        /// </summary>
        public static readonly BindableProperty LocalSourceProperty =
BindableProperty.Create(
   propertyName: "AssetID",
   returnType: typeof(string),
   declaringType: typeof(EmbeddedAsset),
   defaultValue: default(string), defaultBindingMode: BindingMode.OneWay, propertyChanged: (bindableObject, oldValue, newValue) =>
                                    {
                                        var control = (EmbeddedAsset)bindableObject;
                                        control.LocalSourceChanged(bindableObject, (string)oldValue, (string)newValue);
                                    },
                                    propertyChanging: (bindableObject, oldValue, newValue) =>
                                    {
                                        var control = (EmbeddedAsset)bindableObject;
                                        control.LocalSourceChanging();
                                    }
);

        public string AssetID
        {
            get { return (string)GetValue(LocalSourceProperty); }
            set { SetValue(LocalSourceProperty, value); }
        }

        private void LocalSourceChanging()
        {
            if (string.IsNullOrWhiteSpace(AssetID))
                return;
        }

        /// <summary>
        /// A null, empty or whitespace AssetID returns early. Source keeps whatever image was
        /// loaded before.
        /// </summary>
        private void LocalSourceChanged(BindableObject bindable, string oldValue, string newValue)
        {
            if (string.IsNullOrWhiteSpace(AssetID))
                return;

            // AssetID must be the full manifest resource name of an asset embedded in this
            // assembly.
            Source = ImageSource.FromResource(AssetID, typeof(EmbeddedAsset));
        }
    }
}
