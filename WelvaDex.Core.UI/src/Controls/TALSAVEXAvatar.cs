/*
 * Draws an avatar clipped to a speech-bubble outline with SkiaSharp. A default bitmap is decoded
 * from an embedded resource at construction. Setting Base64Image replaces it with the decoded
 * image and requests a repaint. Each paint clears the canvas and fits the outline to the canvas
 * height. It then draws the bitmap into a centered square inside that clip.
 */
using System;
using System.Reflection;
using System.IO;
using System.Linq;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;


namespace WelvaDex.Core.UI.Controls
{
    public class TalsaVexAvatar : ContentView
    {
        /// <summary>
        /// A binding change runs the setter through this callback. The setter's second SetValue is
        /// a no-op, but SetBitmap still decodes and repaints.
        /// </summary>
        public static BindableProperty Base64ImageProperty = BindableProperty.Create(
            nameof(Base64Image),
            typeof(string),
            typeof(TalsaVexAvatar),
            default(string),
            BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((TalsaVexAvatar)bindable).Base64Image = (string) newValue);


        private SKBitmap bitmap;
        private SKCanvasView canvasView;
        SKPath phylacterPath = SKPath.ParseSvgPathData(
            @"M380.6,8.4H69.4c-13.3,0-24.2,10.9-24.2,24.2v311c0,13.3,10.9,24.2,24.2,24.2H102l2.4,57.8
	c0.6,15.3,11.4,20.6,24,11.9l100.1-69.7h152.1c13.3,0,24.2-10.9,24.2-24.2v-311C404.8,19.3,393.9,8.4,380.6,8.4z"
        );

        public TalsaVexAvatar()
        {
            canvasView = new SKCanvasView();
            canvasView.PaintSurface += CanvasView_PaintSurface;

            Content = canvasView;

            // Resource name of the placeholder image shown before any Base64Image is set.
            string resourceID = "WelvaDex.Core.UI.Assets.DefaultUser";

            using (Stream stream = GetType().GetTypeInfo().Assembly.GetManifestResourceStream(resourceID))
            using (var imageStream = new SKManagedStream(stream))
            {
                bitmap = SKBitmap.Decode(imageStream);
            }
        }

        [TypeConverter(typeof(ImageSourceConverter))]
        public string Base64Image
        {
            get
            {
                return (string)GetValue(Base64ImageProperty);
            }
            set
            {
                SetValue(Base64ImageProperty, value);
                SetBitmap(value);
            }
        }

        void SetBitmap(string base64Image)
        {
            // The string must be valid Base64 of an encoded image; malformed text throws
            // FormatException, and a null string clears the image.
            bitmap = base64Image == null ? null : SKBitmap.Decode(Convert.FromBase64String(base64Image));
            canvasView.InvalidateSurface();
        }

        void CanvasView_PaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;

            canvas.Clear();

            // Transforms apply in reverse order. The path is first centered on its own midpoint,
            // then scaled so its height is 98% of the canvas height, then moved to the canvas
            // center.
            phylacterPath.GetTightBounds(out SKRect pathRect);
            canvas.Translate(info.Width / 2, info.Height / 2);
            canvas.Scale(0.98f * info.Height / pathRect.Height);
            canvas.Translate(-pathRect.MidX, -pathRect.MidY);

            canvas.ClipPath(phylacterPath, SKClipOperation.Intersect);

            // The clip stays in device space after the matrix reset, so the bitmap is drawn in
            // plain pixels but still cut to the bubble. On a 300×200 canvas the bitmap fills the
            // square (50, 0, 250, 200). With no bitmap, the surface is only cleared.
            canvas.ResetMatrix();
            if (bitmap != null)
                canvas.DrawBitmap(bitmap, new SKRect((info.Width - info.Height) / 2,0,(info.Width + info.Height) / 2,info.Height));
        }
    }
}
