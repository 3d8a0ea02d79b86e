// Stand-in for package SkiaSharp.Views.Forms: a canvas view painted offscreen through SkiaSharp.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }

        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }
    }

    /// <summary>
    /// Standing in for the platform renderer, InvalidateSurface raises PaintSurface at once with a
    /// raster surface of the view's current size; a view not laid out yet is painted when it gets
    /// a size.
    /// </summary>
    public class SKCanvasView : View
    {
        bool painting;

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>
        /// A call made while the view is painting is ignored.
        /// </summary>
        public void InvalidateSurface()
        {
            if (painting || Width <= 0 || Height <= 0)
                return;
            painting = true;
            try
            {
                var info = new SKImageInfo((int)Math.Ceiling(Width), (int)Math.Ceiling(Height), SKColorType.Rgba8888, SKAlphaType.Premul);
                using (var surface = SKSurface.Create(info))
                {
                    PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
                }
            }
            finally
            {
                painting = false;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }
}
