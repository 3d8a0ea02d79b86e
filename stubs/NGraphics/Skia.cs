// Stand-in for package NGraphics: the platform, drawing with SkiaSharp.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using SkiaSharp;

namespace NGraphics
{
    public class SkiaPlatform : IPlatform
    {
        public IImageCanvas CreateImageCanvas(Size size) => new SkiaImageCanvas(size);

        public IImage LoadImage(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            var bitmap = SKBitmap.Decode(stream);
            if (bitmap == null)
                throw new ArgumentException("The stream holds no picture that can be decoded", nameof(stream));
            return new SkiaImage(bitmap);
        }
    }

    public class SkiaImage : IImage
    {
        readonly SKBitmap bitmap;

        public SkiaImage(SKBitmap bitmap)
        {
            this.bitmap = bitmap ?? throw new ArgumentNullException(nameof(bitmap));
        }

        public void SaveAsPng(Stream stream)
        {
            using (var image = SKImage.FromBitmap(bitmap))
            using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
            {
                data.SaveTo(stream);
            }
        }
    }

    /// <summary>
    /// Draws on a raster bitmap, transparent at first, whose pixel size is the given size
    /// rounded up.
    /// </summary>
    public class SkiaImageCanvas : SkiaCanvas, IImageCanvas
    {
        readonly SKBitmap bitmap;

        public SkiaImageCanvas(Size size) : this(CreateBitmap(size))
        {
        }

        SkiaImageCanvas(SKBitmap bitmap) : base(new SKCanvas(bitmap))
        {
            this.bitmap = bitmap;
            Canvas.Clear(SKColors.Transparent);
        }

        static SKBitmap CreateBitmap(Size size)
        {
            var width = Math.Max(1, (int)Math.Ceiling(size.Width));
            var height = Math.Max(1, (int)Math.Ceiling(size.Height));
            return new SKBitmap(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul));
        }

        /// <summary>
        /// A copy of what was drawn so far; later drawing does not change it.
        /// </summary>
        public IImage GetImage()
        {
            Canvas.Flush();
            return new SkiaImage(bitmap.Copy());
        }
    }

    /// <summary>
    /// An NGraphics canvas over a SkiaSharp canvas.
    /// </summary>
    public class SkiaCanvas : ICanvas
    {
        static readonly ConcurrentDictionary<string, SKTypeface> typefaces = new ConcurrentDictionary<string, SKTypeface>();

        public SKCanvas Canvas { get; }

        public SkiaCanvas(SKCanvas canvas)
        {
            Canvas = canvas ?? throw new ArgumentNullException(nameof(canvas));
        }

        public void DrawPath(IEnumerable<PathOp> ops, Pen pen = null, Brush brush = null)
        {
            using (var path = new SKPath())
            {
                foreach (var op in ops)
                {
                    switch (op)
                    {
                        case MoveTo move:
                            path.MoveTo(ToSkia(move.Point));
                            break;
                        case LineTo line:
                            path.LineTo(ToSkia(line.Point));
                            break;
                        case CurveTo curve:
                            path.CubicTo(ToSkia(curve.Control1), ToSkia(curve.Control2), ToSkia(curve.Point));
                            break;
                        case ClosePath _:
                            path.Close();
                            break;
                    }
                }
                Paint(brush, pen, path.Bounds, paint => Canvas.DrawPath(path, paint));
            }
        }

        public void DrawRectangle(Rect frame, Pen pen = null, Brush brush = null)
        {
            var rect = ToSkia(frame);
            Paint(brush, pen, rect, paint => Canvas.DrawRect(rect, paint));
        }

        public void DrawEllipse(Rect frame, Pen pen = null, Brush brush = null)
        {
            var rect = ToSkia(frame);
            Paint(brush, pen, rect, paint => Canvas.DrawOval(rect, paint));
        }

        public void DrawText(string text, Point point, Font font, Brush brush = null)
        {
            if (string.IsNullOrEmpty(text) || brush == null)
                return;
            using (var skFont = CreateFont(font))
            {
                var width = skFont.MeasureText(text);
                var metrics = skFont.Metrics;
                var bounds = new SKRect((float)point.X, (float)point.Y + metrics.Ascent, (float)point.X + width, (float)point.Y + metrics.Descent);
                using (var paint = CreateFill(brush, bounds))
                {
                    Canvas.DrawText(text, (float)point.X, (float)point.Y, skFont, paint);
                }
            }
        }

        public TextMetrics MeasureText(string text, Font font)
        {
            using (var skFont = CreateFont(font))
            {
                var metrics = skFont.Metrics;
                return new TextMetrics(skFont.MeasureText(text ?? string.Empty), -metrics.Ascent, metrics.Descent);
            }
        }

        static SKFont CreateFont(Font font)
        {
            var name = font?.Name ?? string.Empty;
            var typeface = typefaces.GetOrAdd(name, n => (n.Length > 0 ? SKTypeface.FromFamilyName(n) : null) ?? SKTypeface.Default);
            return new SKFont(typeface, (float)(font?.Size ?? 16));
        }

        void Paint(Brush brush, Pen pen, SKRect bounds, Action<SKPaint> draw)
        {
            if (brush != null)
            {
                using (var fill = CreateFill(brush, bounds))
                {
                    draw(fill);
                }
            }
            if (pen != null && pen.Width > 0)
            {
                using (var stroke = new SKPaint { IsAntialias = true, Style = SKPaintStyle.Stroke, StrokeWidth = (float)pen.Width, Color = ToSkia(pen.Color) })
                {
                    draw(stroke);
                }
            }
        }

        /// <summary>
        /// Gradient points and radii are relative to bounds.
        /// </summary>
        static SKPaint CreateFill(Brush brush, SKRect bounds)
        {
            var paint = new SKPaint { IsAntialias = true, Style = SKPaintStyle.Fill };
            switch (brush)
            {
                case SolidBrush solid:
                    paint.Color = ToSkia(solid.Color);
                    break;
                case LinearGradientBrush linear:
                    paint.Shader = SKShader.CreateLinearGradient(
                        Relative(linear.StartPoint, bounds), Relative(linear.EndPoint, bounds),
                        new[] { ToSkia(linear.StartColor), ToSkia(linear.EndColor) }, null, SKShaderTileMode.Clamp);
                    break;
                case RadialGradientBrush radial:
                    // A unit circle at the origin, mapped onto the ellipse given by the relative
                    // centre and radii.
                    var center = Relative(radial.Center, bounds);
                    var matrix = SKMatrix.CreateScaleTranslation(
                        (float)(radial.Radius.Width * bounds.Width), (float)(radial.Radius.Height * bounds.Height), center.X, center.Y);
                    paint.Shader = SKShader.CreateRadialGradient(
                        new SKPoint(0, 0), 1, new[] { ToSkia(radial.StartColor), ToSkia(radial.EndColor) }, null, SKShaderTileMode.Clamp, matrix);
                    break;
            }
            return paint;
        }

        static SKPoint Relative(Point point, SKRect bounds)
            => new SKPoint(bounds.Left + (float)point.X * bounds.Width, bounds.Top + (float)point.Y * bounds.Height);

        static SKPoint ToSkia(Point point) => new SKPoint((float)point.X, (float)point.Y);

        static SKRect ToSkia(Rect rect) => SKRect.Create((float)rect.X, (float)rect.Y, (float)rect.Width, (float)rect.Height);

        static SKColor ToSkia(Color color) => new SKColor(color.R, color.G, color.B, color.A);
    }
}
