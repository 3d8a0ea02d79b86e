// Stand-in for package NGraphics: points, sizes and rectangles.
using System.Globalization;

namespace NGraphics
{
    public struct Point
    {
        public static readonly Point Zero = new Point(0, 0);
        public static readonly Point OneX = new Point(1, 0);
        public static readonly Point OneY = new Point(0, 1);

        public double X { get; set; }
        public double Y { get; set; }

        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0}, {1})", X, Y);
    }

    public struct Size
    {
        public double Width { get; set; }
        public double Height { get; set; }

        /// <summary>
        /// A square size.
        /// </summary>
        public Size(double size) : this(size, size)
        {
        }

        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public Point Center => new Point(Width / 2, Height / 2);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0} x {1}", Width, Height);
    }

    public struct Rect
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        public Rect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public Rect(Point position, Size size) : this(position.X, position.Y, size.Width, size.Height)
        {
        }

        public double Left => X;
        public double Top => Y;
        public double Right => X + Width;
        public double Bottom => Y + Height;

        /// <summary>
        /// Grows the rectangle in place by size on every side; a negative size shrinks it, so
        /// 100 x 50 at (0, 0) inflated by -4 becomes 92 x 42 at (4, 4).
        /// </summary>
        public void Inflate(Size size)
        {
            X -= size.Width;
            Y -= size.Height;
            Width += 2 * size.Width;
            Height += 2 * size.Height;
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "[{0}, {1}, {2}, {3}]", X, Y, Width, Height);
    }
}
