// Stand-in for package NGraphics: fonts and text measures.
namespace NGraphics
{
    public class Font
    {
        /// <summary>
        /// A family name; an unknown or empty one falls back to the system's default face.
        /// </summary>
        public string Name { get; set; }
        public double Size { get; set; }

        public Font()
        {
            Size = 16;
        }

        public Font(string name, double size)
        {
            Name = name;
            Size = size;
        }
    }

    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }

    /// <summary>
    /// Size is the advance width of the text by the height of its line (ascent plus descent).
    /// </summary>
    public class TextMetrics
    {
        public Size Size { get; }
        public double Ascent { get; }
        public double Descent { get; }

        public TextMetrics(double width, double ascent, double descent)
        {
            Ascent = ascent;
            Descent = descent;
            Size = new Size(width, ascent + descent);
        }
    }
}
