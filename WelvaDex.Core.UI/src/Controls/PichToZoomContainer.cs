/*
 * Wraps one child view so the user can pinch to zoom it, drag it, double-tap to reset it, and
 * single-tap or drag it away to notify the host through OnSingleTap and OnQueryClose. The pinch
 * and pan handlers share the saved offsets and currentScale. Each gesture starts from the offset
 * saved when the previous one completed, and writes its final translation back when it completes.
 * A currentScale of zero marks the unzoomed state, and only in that state does a finished pan snap
 * back and possibly ask to close.
 */
using System;
using Xamarin.Forms;

namespace WelvaDex.Core.UI.Controls
{
    public class PichToZoomContainer : ContentView
    {
        /// <summary>
        /// currentScale starts at 0, not 1. The first pinch update lifts it to at least 1, and only
        /// a double tap sets it back to 0.
        /// </summary>
        double startScale, currentScale;
        double xOffset, yOffset;

        public Action OnQueryClose { get; set; }
        public Action OnSingleTap { get; set; }

        public PichToZoomContainer()
        {
            var pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += PinchGesture_PinchUpdated;

            var panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += PanGesture_PanUpdated;

            var doubleTapGesture = new TapGestureRecognizer() { NumberOfTapsRequired = 2 };
            doubleTapGesture.Tapped += DoubleTapGesture_Tapped;

            var singleTapGesture = new TapGestureRecognizer() { NumberOfTapsRequired = 1 };
            singleTapGesture.Tapped += SingleTapGesture_Tapped;
            

            GestureRecognizers.Add(pinchGesture);
            GestureRecognizers.Add(panGesture);
            GestureRecognizers.Add(singleTapGesture);
            GestureRecognizers.Add(doubleTapGesture);
        }

        void PinchGesture_PinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                // Anchoring at the top-left makes scaling grow the content right and down, which
                // the translation and clamp range below depend on.
                startScale = Content.Scale;
                Content.AnchorX = 0;
                Content.AnchorY = 0;
            }
            else if (e.Status == GestureStatus.Running)
            {
                // Each update adds the relative change times the starting scale. For example, with
                // startScale 1 and currentScale 1, an update with e.Scale 1.1 gives 1.1, and the
                // result is never let below 1.
                currentScale += (e.Scale - 1) * startScale;
                currentScale = Math.Max(1, currentScale);

                var renderedX = Content.X + xOffset;
                var deltaX = renderedX / Width;
                var deltaWidth = Width / (Content.Width * startScale);
                var originX = (e.ScaleOrigin.X - deltaX) * deltaWidth;

                var renderedY = Content.Y + yOffset;
                var deltaY = renderedY / Height;
                var deltaHeight = Height / (Content.Height * startScale);
                var originY = (e.ScaleOrigin.Y - deltaY) * deltaHeight;

                var targetX = xOffset - (originX * Content.Width) * (currentScale - startScale);
                var targetY = yOffset - (originY * Content.Height) * (currentScale - startScale);

                // The range passed to Clamp runs from -Width*(scale-1) to 0, so at scale 2 and
                // width 300, X is held in [-300, 0].
                Content.TranslationX = targetX.Clamp(-Content.Width * (currentScale - 1), 0);
                Content.TranslationY = targetY.Clamp(-Content.Height * (currentScale - 1), 0);

                Content.Scale = currentScale;
            }
            else if (e.Status == GestureStatus.Completed)
            {
                xOffset = Content.TranslationX;
                yOffset = Content.TranslationY;
            }
        }

        void DoubleTapGesture_Tapped(object sender, EventArgs e)
        {
            Content.TranslateTo(0, 0, 250);
            Content.ScaleTo(1, 250);

            xOffset = yOffset = 0;
            // Returning to 0 rather than 1 re-enables the snap-back and close check in the pan
            // handler.
            currentScale = 0;
        }

        void SingleTapGesture_Tapped(object sender, EventArgs e)
        {
            OnSingleTap?.Invoke();
        }

        void PanGesture_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (e.StatusType == GestureStatus.Running)
            {
                Content.TranslationX = e.TotalX + xOffset;
                Content.TranslationY = e.TotalY + yOffset;
            }
            else if (e.StatusType == GestureStatus.Completed)
            {
                xOffset = Content.TranslationX;
                yOffset = Content.TranslationY;

                // After any pinch currentScale is at least 1, so this branch only runs before the
                // first pinch or after a double tap.
                if (Math.Abs(currentScale).Equals(0))
                {
                    // The vertical drag must reach Height/2.5 to request closing: with Height 500
                    // that is 200. The content snaps back to the origin either way.
                    var isNeededClose = Math.Abs(Content.TranslationY) >= Height / 2.5;
                    Content.TranslateTo(0, 0, 250);
                    xOffset = yOffset = 0;
                    if (isNeededClose)
                    {
                        OnQueryClose?.Invoke();
                    }
                }  
            }
        }
    }
}
