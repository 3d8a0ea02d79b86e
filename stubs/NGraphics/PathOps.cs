// Stand-in for package NGraphics: path operations.
namespace NGraphics
{
    public abstract class PathOp
    {
    }

    public class MoveTo : PathOp
    {
        public Point Point { get; }

        public MoveTo(double x, double y)
        {
            Point = new Point(x, y);
        }
    }

    public class LineTo : PathOp
    {
        public Point Point { get; }

        public LineTo(double x, double y) : this(new Point(x, y))
        {
        }

        public LineTo(Point point)
        {
            Point = point;
        }
    }

    /// <summary>
    /// A cubic Bézier curve from the current point through two control points to Point.
    /// </summary>
    public class CurveTo : PathOp
    {
        public Point Control1 { get; }
        public Point Control2 { get; }
        public Point Point { get; }

        public CurveTo(Point control1, Point control2, Point point)
        {
            Control1 = control1;
            Control2 = control2;
            Point = point;
        }
    }

    public class ClosePath : PathOp
    {
    }
}
