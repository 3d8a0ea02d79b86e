/*
 * XAML markup extension that turns a file name and an optional folder into an embedded-resource
 * ImageSource; ContentProperty lets the file name be written as the extension's positional value.
 */
using Xamarin.Forms.Xaml;
using System;
using Xamarin.Forms;

namespace WelvaDex.Core.UI.Extensions
{
	[ContentProperty(nameof(Source))]
	public class LocalAssetExtension : IMarkupExtension
	{
		const string ASSETS_PATH_FORMAT = "WelvaDex.Core.UI.Assets{0}.{1}";
		public string Source { get; set; }
		public string Directory { get; set; }

		public object ProvideValue(IServiceProvider serviceProvider)
		{
			// A blank Source yields null rather than an error, and a blank Directory drops the
			// folder segment, giving WelvaDex.Core.UI.Assets.a.png.
			if (string.IsNullOrWhiteSpace(Source))
				return null;

			// Example: Directory "icons/small" and Source "a.png" give
			// "WelvaDex.Core.UI.Assets.icons.small.a.png", the embedded resource path form.
			var resourceName = string.Format(ASSETS_PATH_FORMAT, 
					          string.IsNullOrWhiteSpace(Directory) ? "" : $".{Directory.Replace('/', '.')}",
					          Source);
			var image = ImageSource.FromResource(resourceName);

			if (image == null)
				throw new Exception($"Unable to find embedded '{resourceName}'.");

			return image;
		}
	}
}
