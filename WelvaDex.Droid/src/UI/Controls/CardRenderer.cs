/*
 * Draws a Card's border on Android: the frame first renders normally, then a rounded-rectangle
 * path sized to the canvas minus the card's padding is stroked on top with the card's border color
 * and width. The corner radius is converted from device-independent units to pixels through the
 * app context.
 */
using Android.Content;
using Android.Graphics;
using Plugin.CurrentActivity;
using WelvaDex.Core.UI.Controls;
using Xamarin.Forms.Platform.Android;

namespace WelvaDex.Droid.UI.Controls
{
    public class CardRenderer : FrameRenderer
    {
        public CardRenderer(Context context) : base(context)
        {
        }

        public override void Draw(Canvas canvas)
        {
            // The base frame is drawn first so the border stroke lands on top of it.
            base.Draw(canvas);
            if (Element == null)
                return;
            Card card = Element as Card;
            using (Paint shadow = new Paint())
            {
                shadow.AntiAlias = true;
                using (var path = new Path())
                {
                    using (var direction = Path.Direction.Cw)
                    {
                        using (var style = Paint.Style.Stroke)
                        {
                            // The rectangle starts at the canvas origin and loses left plus right
                            // padding from its width and top plus bottom padding from its height;
                            // a 400×200 canvas with padding 10 on every side gives a 380×180
                            // rectangle.
                            using (var rectf = new global::Android.Graphics.RectF(
                                0f, 0f,
                                (float)(canvas.Width - card.Padding.Left - card.Padding.Right),
                                (float)(canvas.Height - card.Padding.Top - card.Padding.Bottom)))
                            {
                                var context = CrossCurrentActivity.Current.AppContext;
                                // Both radii take the same converted CornerRadius, so each corner
                                // is a circular arc.
                                float xRadius = context.ToPixels(card.CornerRadius), yRadius = context.ToPixels(card.CornerRadius);

                                path.AddRoundRect(rectf, xRadius, yRadius, direction);
                                shadow.StrokeWidth = (float)card.BorderWidth;
                                shadow.SetStyle(style);
                                shadow.Color = card.BorderColor.ToAndroid();
                                canvas.DrawPath(path, shadow);
                            }
                        }
                    }
                }
            }
        }
    }
}
