// Stand-in for package NControl: a view drawn through NGraphics, rendered offscreen with SkiaSharp.
using System;
using System.Collections.Generic;
using NGraphics;
using Xamarin.Forms;
using Point = NGraphics.Point;
using Rect = NGraphics.Rect;
using Size = NGraphics.Size;

namespace NControl.Abstractions
{
    /// <summary>
    /// A ContentView whose background is drawn by Draw. Standing in for the platform renderer,
    /// Invalidate draws the view at once onto an offscreen canvas of its current size; a view not
    /// laid out yet is drawn when it gets a size.
    /// </summary>
    public class NControlView : ContentView
    {
        static readonly NGraphics.IPlatform platform = new SkiaPlatform();

        bool drawing;

        /// <summary>
        /// Called by the default Draw.
        /// </summary>
        public Action<ICanvas, Rect> DrawingFunction { get; set; }

        /// <summary>
        /// The NGraphics platform the view draws with.
        /// </summary>
        public new NGraphics.IPlatform Platform => platform;

        public virtual void Draw(ICanvas canvas, Rect rect)
        {
            DrawingFunction?.Invoke(canvas, rect);
        }

        /// <summary>
        /// Redraws the view. A call made while it is drawing is ignored.
        /// </summary>
        public void Invalidate()
        {
            if (drawing || Width <= 0 || Height <= 0)
                return;
            drawing = true;
            try
            {
                var canvas = Platform.CreateImageCanvas(new Size(Width, Height));
                var background = BackgroundColor;
                if (background.A > 0)
                    canvas.DrawRectangle(new Rect(0, 0, Width, Height), null,
                        new SolidBrush(new NGraphics.Color((byte)(background.R * 255), (byte)(background.G * 255), (byte)(background.B * 255), (byte)(background.A * 255))));
                Draw(canvas, new Rect(0, 0, Width, Height));
            }
            finally
            {
                drawing = false;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            Invalidate();
        }

        /// <summary>
        /// Touch handlers get the touched points in the view's coordinates and return whether
        /// they handled the touch.
        /// </summary>
        public virtual bool TouchesBegan(IEnumerable<Point> points) => false;

        public virtual bool TouchesMoved(IEnumerable<Point> points) => false;

        public virtual bool TouchesEnded(IEnumerable<Point> points) => false;

        public virtual bool TouchesCancelled(IEnumerable<Point> points) => false;
    }
}
