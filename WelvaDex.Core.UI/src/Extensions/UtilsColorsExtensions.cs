/*
 * Converts colors between Xamarin.Forms and NGraphics. R, G and B cross as 0–255 values, while
 * alpha is copied unscaled in both directions. Transparent and Default map to Clear, and Clear
 * maps back to Transparent.
 */
using System;
using NGraphics;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace WelvaDex.Core.UI.Extensions
{
	public static class UtilsColorsExtensions
	{
		public static global::NGraphics.Color ToNGGraphicsColor(this Color color)
		{
			try
			{
				if (color == Color.Transparent || color == Color.Default)
					return Colors.Clear;

				//static connverstion method will cause crash for R, G & B being less than 0
				return new global::NGraphics.Color(ToHexColor(color))
				{
					Alpha = color.A
				};
			}
			catch (Exception ex)
			{
				ex.ToString();
			}
			return Colors.Clear;
		}

		public static Color ToXamarinColor(this global::NGraphics.Color color)
		{
			if (color != Colors.Clear)
				return new Color(color.R / 255.0, color.G / 255.0, color.B / 255.0, color.Alpha);

			return Color.Transparent;
		}

		/// <summary>
		/// Alpha is dropped and channels truncate, so R 1, G 0.5 and B 0 give #FF7F00.
		/// </summary>
		public static string ToHexColor(this Color color)
			=> $"#{((int)(color.R * 255)):X2}{((int)(color.G * 255)):X2}{((int)(color.B * 255)):X2}";
	}
}
