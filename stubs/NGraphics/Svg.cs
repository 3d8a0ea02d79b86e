// Stand-in for package NGraphics: a small SVG reader (g, path, rect, circle, ellipse, polygon and polyline with their fill).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using SkiaSharp;

namespace NGraphics
{
    public class SvgReader
    {
        readonly double pixelsPerInch;

        public Graphic Graphic { get; }

        /// <summary>
        /// pixelsPerInch converts lengths given in in, cm, mm, pt or pc to pixels.
        /// </summary>
        public SvgReader(TextReader reader, double pixelsPerInch = 160)
        {
            this.pixelsPerInch = pixelsPerInch;
            var root = XDocument.Load(reader).Root;
            Graphic = new Graphic();

            var viewBox = Numbers(Attr(root, "viewBox"));
            var width = Length(Attr(root, "width"));
            var height = Length(Attr(root, "height"));
            Graphic.ViewBox = viewBox.Length == 4
                ? new Rect(viewBox[0], viewBox[1], viewBox[2], viewBox[3])
                : new Rect(0, 0, width ?? 100, height ?? 100);
            Graphic.Size = new Size(width ?? Graphic.ViewBox.Width, height ?? Graphic.ViewBox.Height);

            Graphic.Children.AddRange(ReadChildren(root, new SolidBrush(Colors.Black)));
        }

        IEnumerable<Element> ReadChildren(XElement parent, Brush inherited)
        {
            foreach (var node in parent.Elements())
            {
                // Any transform attribute on a node is not read, so shapes and groups are drawn in
                // their raw view-box coordinates; the NGraphics SvgReader applies transforms.
                var element = ReadElement(node, ReadFill(node, inherited));
                if (element != null)
                    yield return element;
            }
        }

        Element ReadElement(XElement node, Brush brush)
        {
            switch (node.Name.LocalName)
            {
                case "g":
                    var group = new Group { Brush = brush };
                    group.Children.AddRange(ReadChildren(node, brush));
                    return group;
                case "path":
                    var data = Attr(node, "d");
                    return string.IsNullOrWhiteSpace(data) ? null : new Shape(PathData(data)) { Brush = brush };
                case "rect":
                    double x = Length(Attr(node, "x")) ?? 0, y = Length(Attr(node, "y")) ?? 0;
                    double w = Length(Attr(node, "width")) ?? 0, h = Length(Attr(node, "height")) ?? 0;
                    return new Shape(new PathOp[] { new MoveTo(x, y), new LineTo(x + w, y), new LineTo(x + w, y + h), new LineTo(x, y + h), new ClosePath() }) { Brush = brush };
                case "circle":
                    var r = Length(Attr(node, "r")) ?? 0;
                    return new Shape(Ellipse(Length(Attr(node, "cx")) ?? 0, Length(Attr(node, "cy")) ?? 0, r, r)) { Brush = brush };
                case "ellipse":
                    return new Shape(Ellipse(Length(Attr(node, "cx")) ?? 0, Length(Attr(node, "cy")) ?? 0,
                        Length(Attr(node, "rx")) ?? 0, Length(Attr(node, "ry")) ?? 0)) { Brush = brush };
                case "polygon":
                case "polyline":
                    var n = Numbers(Attr(node, "points"));
                    if (n.Length < 2)
                        return null;
                    var ops = new List<PathOp> { new MoveTo(n[0], n[1]) };
                    for (int i = 2; i + 1 < n.Length; i += 2)
                        ops.Add(new LineTo(n[i], n[i + 1]));
                    if (node.Name.LocalName == "polygon")
                        ops.Add(new ClosePath());
                    return new Shape(ops) { Brush = brush };
                // Elements not listed above, such as text, are dropped here together with their
                // children, unlike the NGraphics reader, which also reads text.
                default:
                    return null;
            }
        }

        /// <summary>
        /// The fill attribute or style property; "none" gives no brush, and a missing or
        /// unreadable one keeps the parent's.
        /// </summary>
        static Brush ReadFill(XElement node, Brush inherited)
        {
            var fill = Attr(node, "fill");
            var style = Attr(node, "style");
            if (style != null)
            {
                var match = Regex.Match(style, @"(?:^|;)\s*fill\s*:\s*([^;]+)");
                if (match.Success)
                    fill = match.Groups[1].Value.Trim();
            }
            if (fill == null)
                return inherited;
            if (fill == "none")
                return null;
            try
            {
                return new SolidBrush(new Color(fill));
            }
            catch (ArgumentException)
            {
                // A fill that refers to a gradient (a url reference) is not parsed as a colour and
                // falls back to the parent's brush; the NGraphics reader resolves such references
                // into gradient brushes.
                return inherited;
            }
        }

        static List<PathOp> Ellipse(double cx, double cy, double rx, double ry)
        {
            // Four cubic quarter arcs; k places the control points of a circular arc.
            const double k = 0.5522847498;
            return new List<PathOp>
            {
                new MoveTo(cx + rx, cy),
                new CurveTo(new Point(cx + rx, cy + k * ry), new Point(cx + k * rx, cy + ry), new Point(cx, cy + ry)),
                new CurveTo(new Point(cx - k * rx, cy + ry), new Point(cx - rx, cy + k * ry), new Point(cx - rx, cy)),
                new CurveTo(new Point(cx - rx, cy - k * ry), new Point(cx - k * rx, cy - ry), new Point(cx, cy - ry)),
                new CurveTo(new Point(cx + k * rx, cy - ry), new Point(cx + rx, cy - k * ry), new Point(cx + rx, cy)),
                new ClosePath()
            };
        }

        /// <summary>
        /// SVG path data, parsed by SkiaSharp and turned into moves, lines and cubic curves.
        /// </summary>
        static List<PathOp> PathData(string data)
        {
            var ops = new List<PathOp>();
            using (var path = SKPath.ParseSvgPathData(data))
            {
                if (path == null)
                    return ops;
                using (var iterator = path.CreateRawIterator())
                {
                    var points = new SKPoint[4];
                    SKPathVerb verb;
                    while ((verb = iterator.Next(points)) != SKPathVerb.Done)
                    {
                        switch (verb)
                        {
                            case SKPathVerb.Move:
                                ops.Add(new MoveTo(points[0].X, points[0].Y));
                                break;
                            case SKPathVerb.Line:
                                ops.Add(new LineTo(points[1].X, points[1].Y));
                                break;
                            case SKPathVerb.Quad:
                                ops.Add(QuadToCubic(points[0], points[1], points[2]));
                                break;
                            case SKPathVerb.Conic:
                                var quads = SKPath.ConvertConicToQuads(points[0], points[1], points[2], iterator.ConicWeight(), 2);
                                for (int i = 0; i + 2 < quads.Length; i += 2)
                                    ops.Add(QuadToCubic(quads[i], quads[i + 1], quads[i + 2]));
                                break;
                            case SKPathVerb.Cubic:
                                ops.Add(new CurveTo(new Point(points[1].X, points[1].Y), new Point(points[2].X, points[2].Y), new Point(points[3].X, points[3].Y)));
                                break;
                            case SKPathVerb.Close:
                                ops.Add(new ClosePath());
                                break;
                        }
                    }
                }
            }
            return ops;
        }

        static CurveTo QuadToCubic(SKPoint p0, SKPoint p1, SKPoint p2)
            => new CurveTo(
                new Point(p0.X + 2.0 / 3 * (p1.X - p0.X), p0.Y + 2.0 / 3 * (p1.Y - p0.Y)),
                new Point(p2.X + 2.0 / 3 * (p1.X - p2.X), p2.Y + 2.0 / 3 * (p1.Y - p2.Y)),
                new Point(p2.X, p2.Y));

        static string Attr(XElement node, string name) => node.Attribute(name)?.Value;

        static double[] Numbers(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return new double[0];
            return Regex.Matches(text, @"[-+]?(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?")
                .Cast<Match>()
                .Select(m => double.Parse(m.Value, CultureInfo.InvariantCulture))
                .ToArray();
        }

        double? Length(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            var match = Regex.Match(text.Trim(), @"^([-+]?(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?)\s*([a-z%]*)$");
            if (!match.Success)
                return null;
            var value = double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            switch (match.Groups[2].Value)
            {
                case "in": return value * pixelsPerInch;
                case "cm": return value * pixelsPerInch / 2.54;
                case "mm": return value * pixelsPerInch / 25.4;
                case "pt": return value * pixelsPerInch / 72;
                case "pc": return value * pixelsPerInch / 6;
                case "%": return null;
                default: return value;
            }
        }
    }

    /// <summary>
    /// A read SVG picture. Draw stretches its view box over Size.
    /// </summary>
    public class Graphic
    {
        public Size Size;
        public Rect ViewBox { get; set; }
        public List<Element> Children { get; } = new List<Element>();

        public void Draw(ICanvas canvas)
        {
            var scaleX = ViewBox.Width == 0 ? 1 : Size.Width / ViewBox.Width;
            var scaleY = ViewBox.Height == 0 ? 1 : Size.Height / ViewBox.Height;
            Func<Point, Point> map = p => new Point((p.X - ViewBox.X) * scaleX, (p.Y - ViewBox.Y) * scaleY);
            foreach (var child in Children)
                child.Draw(canvas, map);
        }
    }

    public abstract class Element
    {
        /// <summary>
        /// The fill; null draws nothing.
        /// </summary>
        public Brush Brush { get; set; }

        internal abstract void Draw(ICanvas canvas, Func<Point, Point> map);
    }

    public class Group : Element
    {
        public List<Element> Children { get; } = new List<Element>();

        internal override void Draw(ICanvas canvas, Func<Point, Point> map)
        {
            foreach (var child in Children)
                child.Draw(canvas, map);
        }
    }

    internal class Shape : Element
    {
        readonly List<PathOp> ops;

        public Shape(IEnumerable<PathOp> ops)
        {
            this.ops = ops.ToList();
        }

        internal override void Draw(ICanvas canvas, Func<Point, Point> map)
        {
            if (Brush == null)
                return;
            // The pen passed is always null, and no stroke or stroke-width attribute is ever read,
            // so outlines never appear; the NGraphics reader turns stroke attributes into a pen.
            canvas.DrawPath(ops.Select(op => Map(op, map)).ToList(), null, Brush);
        }

        static PathOp Map(PathOp op, Func<Point, Point> map)
        {
            switch (op)
            {
                case MoveTo move:
                    var p = map(move.Point);
                    return new MoveTo(p.X, p.Y);
                case LineTo line:
                    return new LineTo(map(line.Point));
                case CurveTo curve:
                    return new CurveTo(map(curve.Control1), map(curve.Control2), map(curve.Point));
                default:
                    return op;
            }
        }
    }
}
