// Stand-in for package NGraphics: colours.
using System;
using System.Globalization;

namespace NGraphics
{
    /// <summary>
    /// An RGBA colour; every channel runs from 0 to 255.
    /// </summary>
    public struct Color : IEquatable<Color>
    {
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; private set; }

        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        /// <summary>
        /// Parses "#RGB", "#RRGGBB" or "#AARRGGBB" (the leading # is optional); the colour is
        /// opaque unless the text gives an alpha.
        /// </summary>
        public Color(string hex)
        {
            if (hex == null)
                throw new ArgumentNullException(nameof(hex));
            var text = hex.Trim().TrimStart('#');
            if (text.Length == 3)
                text = new string(new[] { text[0], text[0], text[1], text[1], text[2], text[2] });
            if (text.Length == 6)
                text = "FF" + text;
            if (text.Length != 8 || !uint.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint argb))
                throw new ArgumentException($"'{hex}' is not a hexadecimal colour", nameof(hex));

            A = (byte)(argb >> 24);
            R = (byte)(argb >> 16);
            G = (byte)(argb >> 8);
            B = (byte)argb;
        }

        /// <summary>
        /// The alpha channel as a number from 0 (clear) to 1 (opaque); values outside are
        /// clamped.
        /// </summary>
        public double Alpha
        {
            get { return A / 255.0; }
            set { A = (byte)Math.Round(Math.Max(0, Math.Min(255, value * 255))); }
        }

        public bool Equals(Color other) => R == other.R && G == other.G && B == other.B && A == other.A;
        public override bool Equals(object obj) => obj is Color other && Equals(other);
        public override int GetHashCode() => (A << 24) | (R << 16) | (G << 8) | B;
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);

        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public static class Colors
    {
        public static readonly Color Clear = new Color(0, 0, 0, 0);
        public static readonly Color White = new Color(255, 255, 255, 255);
        public static readonly Color Black = new Color(0, 0, 0, 255);
    }
}
