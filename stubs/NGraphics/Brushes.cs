// Stand-in for package NGraphics: pens and brushes.
namespace NGraphics
{
    public class Pen
    {
        public Color Color { get; set; }
        public double Width { get; set; }

        public Pen(Color color, double width)
        {
            Color = color;
            Width = width;
        }
    }

    public abstract class Brush
    {
    }

    public class SolidBrush : Brush
    {
        public Color Color { get; set; }

        public SolidBrush()
        {
            Color = Colors.Black;
        }

        public SolidBrush(Color color)
        {
            Color = color;
        }
    }

    /// <summary>
    /// A two-colour gradient. Its points and sizes are relative to the bounds of the shape it
    /// fills: (0, 0) is the top-left corner and (1, 1) the bottom-right one.
    /// </summary>
    public abstract class GradientBrush : Brush
    {
        public Color StartColor { get; }
        public Color EndColor { get; }

        protected GradientBrush(Color startColor, Color endColor)
        {
            StartColor = startColor;
            EndColor = endColor;
        }
    }

    public class LinearGradientBrush : GradientBrush
    {
        public Point StartPoint { get; }
        public Point EndPoint { get; }

        public LinearGradientBrush(Point startPoint, Point endPoint, Color startColor, Color endColor)
            : base(startColor, endColor)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }
    }

    public class RadialGradientBrush : GradientBrush
    {
        public Point Center { get; }
        public Size Radius { get; }

        public RadialGradientBrush(Point center, Size radius, Color startColor, Color endColor)
            : base(startColor, endColor)
        {
            Center = center;
            Radius = radius;
        }
    }
}
