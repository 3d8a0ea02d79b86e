/*
 * Three theme colors, parsed from hex once as static fields when the class initializes.
 */
using Xamarin.Forms;

namespace WelvaDex.Core.UI.Theme
{
	public class Colors
	{
		public static Color BarTextColor = Color.FromHex("#8E9CAE");
		public static Color EntryBorderColor = Color.FromHex("#C1C8D2");
		public static Color PlaceholderColor = Color.FromHex("#8490A3");
	}
}
