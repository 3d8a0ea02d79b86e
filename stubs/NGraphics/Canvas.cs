// Stand-in for package NGraphics: the canvas, image and platform contracts.
using System.Collections.Generic;
using System.IO;

namespace NGraphics
{
    /// <summary>
    /// Shapes are filled with brush first, then outlined with pen; either may be null.
    /// </summary>
    public interface ICanvas
    {
        void DrawPath(IEnumerable<PathOp> ops, Pen pen = null, Brush brush = null);
        void DrawRectangle(Rect frame, Pen pen = null, Brush brush = null);
        void DrawEllipse(Rect frame, Pen pen = null, Brush brush = null);
        /// <summary>
        /// Draws one line of text starting at point, which lies on the text's baseline.
        /// </summary>
        void DrawText(string text, Point point, Font font, Brush brush = null);
        TextMetrics MeasureText(string text, Font font);
    }

    public interface IImageCanvas : ICanvas
    {
        IImage GetImage();
    }

    public interface IImage
    {
        void SaveAsPng(Stream stream);
    }

    public interface IPlatform
    {
        /// <summary>
        /// A transparent canvas of size pixels to draw a picture on.
        /// </summary>
        IImageCanvas CreateImageCanvas(Size size);
        /// <summary>
        /// Decodes an encoded picture (PNG, JPEG, ...).
        /// </summary>
        IImage LoadImage(Stream stream);
    }

    public static class CanvasEx
    {
        /// <summary>
        /// Draws one line of text inside frame: its top at the frame's top, placed across the
        /// frame's width as alignment says.
        /// </summary>
        public static void DrawText(ICanvas canvas, string text, Rect frame, Font font, TextAlignment alignment, Color color)
        {
            var metrics = canvas.MeasureText(text, font);
            var x = frame.Left;
            if (alignment == TextAlignment.Center)
                x = frame.Left + (frame.Width - metrics.Size.Width) / 2;
            else if (alignment == TextAlignment.Right)
                x = frame.Right - metrics.Size.Width;
            canvas.DrawText(text, new Point(x, frame.Top + metrics.Ascent), font, new SolidBrush(color));
        }
    }
}
