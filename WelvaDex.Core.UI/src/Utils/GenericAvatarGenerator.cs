/*
 * Renders an initials avatar as PNG bytes. The name picks a background color pair and a
 * contrasting text color through ColorNameTranslator. An NGraphics canvas from the registered
 * IPlatformProvider is filled with a solid or gradient rectangle, and the initials are shrunk
 * until they fit, drawn centered and encoded in memory. The overloads funnel into the six-argument
 * Generate, defaulting to at most four initials and no gradient.
 */
using System;
using System.IO;
using System.Text;
using WelvaDex.Core.UI.Extensions;
using NGraphics;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using Size = NGraphics.Size;
using Point = NGraphics.Point;
using Rect = NGraphics.Rect;
using Font = NGraphics.Font;
using Brush = NGraphics.Brush;
using LinearGradientBrush = NGraphics.LinearGradientBrush;

namespace WelvaDex.Core.UI.Utils
{
	public class GenericAvatarGenerator
	{
		public static byte[] Generate(string DisplayUsername, long height, long width)
			=> Generate(DisplayUsername, GetInitials(DisplayUsername), height, width);
		public static byte[] Generate(string DisplayUsername, long height, long width, bool gradient)
			=> Generate(DisplayUsername, GetInitials(DisplayUsername), height, width, gradient);

		public static byte[] Generate(string DisplayUsername, int MaxInitialsLength, long height, long width)
			=> Generate(DisplayUsername, GetInitials(DisplayUsername, MaxInitialsLength), height, width);

		public static byte[] Generate(string DisplayUsername, int MaxInitialsLength, long height, long width, bool gradient)
			=> Generate(DisplayUsername, GetInitials(DisplayUsername, MaxInitialsLength), height, width, gradient);

		public static byte[] Generate(string DisplayUsername, string Initials, long height, long width)
			=> Generate(DisplayUsername, Initials, height, width, false);

		public static byte[] Generate(string DisplayUsername, string Initials, long height, long width, bool gradient)
		{
			Tuple<Color, Color> backgroundColors = ColorNameTranslator.GetColorForName(DisplayUsername);
			Color foregroundColor = ColorNameTranslator.GetForegroundColorForBackground(backgroundColors.Item1);

			// Requires an IPlatformProvider registered with DependencyService.
			var platform = DependencyService.Get<IPlatformProvider>().GetPlatform();
			var canvas = platform.CreateImageCanvas(new Size(width, height));

			var color1 = backgroundColors.Item1.ToNGGraphicsColor();
			var color2 = backgroundColors.Item2.ToNGGraphicsColor();
			canvas.DrawRectangle(
				new Rect(0, 0, width, height),
				brush: gradient ?
					new LinearGradientBrush(new Point(0, 0), new Point(0, 1), color1, color2) as Brush :
					new SolidBrush(color1)
				);

			// height is a long, so this is integer division: height 100 gives 16 on Android and 50
			// elsewhere.
			double fontSize = height / (Device.RuntimePlatform == Device.Android ? 6 : 2);
			// The lambdas read fontSize when called, so each measurement in the loop below sees
			// the reduced size.
			Func<Font> getFont = () => new Font { Name = "MavenPro-Regular", Size = fontSize };
			Func<Size> getSize = () => canvas.MeasureText(Initials, getFont()).Size;
			var measurements = canvas.MeasureText(Initials, getFont());
			Size size = getSize();
			// Shrinks the font by 3 until the text is no wider than width minus 10, e.g. at most
			// 90 for a 100-wide avatar.
			while (size.Width > width - 10)
			{
				fontSize -= 3;
				size = getSize();
			}
			// Centers the text horizontally; y adds half the text height to the vertical middle,
			// minus a platform-specific offset.
			var x = width / 2 - size.Width / 2d;
			var y = height / 2 + size.Height / 2d - (Device.RuntimePlatform == Device.Android ? 20 : 15);

			canvas.DrawText(Initials, new Point(x, y), getFont(), new SolidBrush(foregroundColor.ToNGGraphicsColor()));

			// Convert to bytes
			using (var memStream = new MemoryStream())
			{
				var image = canvas.GetImage();
				image.SaveAsPng(memStream);
				memStream.Flush();

				return memStream.ToArray();
			}
		}

		public static string GetInitials(string DisplayName) => GetInitials(DisplayName, 4);
		/// <summary>
		/// Names with an inner space take each word's first letter or digit, uppercased, so "ada
		/// lovelace" gives "AL". Words that start with anything else are skipped, which can leave
		/// an empty string. Other names take their capitals, so "McDonald" gives "MD", or failing
		/// that the first character uppercased, so "alice" gives "A". Both paths cut the result to
		/// MaxInitialsLength.
		/// </summary>
		public static string GetInitials(string DisplayName, int MaxInitialsLength)
		{
			var name = DisplayName.Trim();
			if (name.Contains(" ") && !string.IsNullOrWhiteSpace(name))
			{
				var names = name.Split(' ');
				var initialsBuilder = new StringBuilder();
				foreach (var item in names)
				{
					if (!string.IsNullOrWhiteSpace(item))
					{
						var letter = item[0];
						// restrict to only letters and numbers
						if (char.IsLetter(letter) || char.IsNumber(letter))
							initialsBuilder.Append(letter.ToString().ToUpper());
					}
				}
				var initials = initialsBuilder.ToString();
				return initials.Substring(0, Math.Min(initials.Length, MaxInitialsLength));
			}
			else
			{
				var initialsBuilder = new StringBuilder();
				foreach (var c in DisplayName)
				{
					if (char.IsUpper(c))
						initialsBuilder.Append(c);
				}

				if (initialsBuilder.Length > 0)
					return initialsBuilder.ToString().Substring(0, Math.Min(initialsBuilder.Length, MaxInitialsLength)).ToUpper();
				else
					return DisplayName.Substring(0, 1).ToUpper();
			}
		}
	}
}
