/*
 * Maps a display name to a background color pair and picks readable text for a background.
 * GetColorForName scans the name's letters in order against a table of lowercase keys, each
 * holding a base color and a companion color. GetForegroundColorForBackground chooses light or
 * dark text from a weighted brightness of the background. GenericAvatarGenerator uses both to
 * color avatars.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace WelvaDex.Core.UI.Utils
{
	public static class ColorNameTranslator
	{

		/// <summary>
		/// Item1 is the base background, and Item2 is the companion that GenericAvatarGenerator
		/// uses as the gradient end. Keys are lowercase because lookups lowercase the name first.
		/// </summary>
		private static Dictionary<char, Tuple<Color, Color>> colorDictionary =
		new Dictionary<char, Tuple<Color, Color>>
		{
			{ 'r', new Tuple<Color, Color>( Color.FromHex("#F44336"), Color.FromHex("#D53A2E")) }, //red
			{ 'p', new Tuple<Color, Color>(Color.FromHex("#E91E63"), Color.FromHex("#C51953")) }, //pink
			{ 'u', new Tuple<Color, Color>(Color.FromHex("#9C27B0"), Color.FromHex("#791E89")) }, //purple
			{ 'i', new Tuple<Color, Color>(Color.FromHex("#3F51B5"), Color.FromHex("#354499")) }, //indigo
			{ 'b', new Tuple<Color, Color>(Color.FromHex("#03A9F4"), Color.FromHex("#0291D1")) }, //blue
			{ 'c', new Tuple<Color, Color>(Color.FromHex("#00BCD4"), Color.FromHex("#00A5BA")) }, //cyan
			{ 't', new Tuple<Color, Color>(Color.FromHex("#009688"), Color.FromHex("#00776D")) }, //teal
			{ 'g', new Tuple<Color, Color>(Color.FromHex("#CDDC39"), Color.FromHex("#B5C232")) }, //green
			{ 'o', new Tuple<Color, Color>(Color.FromHex("#FF9800"), Color.FromHex("#DD8300")) }, //orange
			{ 'y', new Tuple<Color, Color>(Color.FromHex("#FFEB3B"), Color.FromHex("#EDDA36")) }, //yellow
			{ 'a', new Tuple<Color, Color>(Color.FromHex("#FFC107"), Color.FromHex("#DDA705")) }, //amber
			{ 'f', new Tuple<Color, Color>(Color.FromHex("#8BC34A"), Color.FromHex("#7AAC41")) }, //flora
			{ 'h', new Tuple<Color, Color>(Color.FromHex("#F4511E"), Color.FromHex("#DD491A")) }, //deep orange
			{ 'd', new Tuple<Color, Color>(Color.FromHex("#607D8B"), Color.FromHex("#516A75")) }, //dark
			{ 'm', new Tuple<Color, Color>(Color.FromHex("#6abf69"), Color.FromHex("#5EA95D")) }, //mint
			{ 'n', new Tuple<Color, Color>(Color.FromHex("#0031ca"), Color.FromHex("#002BB0")) }, //navy
			{ 'k', new Tuple<Color, Color>(Color.FromHex("#7da453"), Color.FromHex("#6C8E48")) }, //moss
			{ 'l', new Tuple<Color, Color>(Color.FromHex("#8b6b61"), Color.FromHex("#7E6158")) }, //latte
			{ '?', new Tuple<Color, Color>(Color.FromHex("#9FA1AF"), Color.FromHex("#8A8B98")) }, //default
        };


		public static Tuple<Color, Color> GetColorForName(string name)
		{
			// Spaces are removed and case is folded, then the first character that has a key wins.
			// "Zoe Park" becomes "zoepark"; z has no key but o does, so orange is returned. Names
			// with no keyed character get a separate fallback pair.
			var allLetters = name.Replace(" ", "").ToLower();
			foreach (var letter in allLetters)
			{
				if (colorDictionary.ContainsKey(letter))
				{
					return colorDictionary[letter];
				}
			}
			return new Tuple<Color, Color>(Color.FromHex("#B2FF59"), Color.FromHex("#9DE24F"));
		}

		public static Color GetForegroundColorForBackground(Color backgroundColor)
			=> GetForegroundColorForBackground(backgroundColor, Color.White, Color.Black);

		public static Color GetForegroundColorForBackground(Color backgroundColor, Color lightColor, Color darkColor)
		{
			// Brightness weights the squared channels by 0.299, 0.587 and 0.114, takes the root
			// and scales it to 0–255, and anything above 130 gets dark text. Pure red gives about
			// 139, so black; pure blue gives about 86, so white.
			int d = (int)(Math.Sqrt(backgroundColor.R * backgroundColor.R * 0.299 + backgroundColor.G * backgroundColor.G * 0.587 + backgroundColor.B * backgroundColor.B * 0.114) * 255);
			return d > 130 ? darkColor : lightColor;
		}
	}
}
