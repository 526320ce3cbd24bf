/*
 * Wraps a view and keeps its own zoom and pan state. Pinching scales the content from its top-left
 * anchor and offsets it so the pinch point stays put. Panning moves the zoomed content within
 * bounds. Both gestures save the final translation so the next gesture continues from it. Swipes
 * are forwarded through Swipe whether or not the content is zoomed.
 */
using System;
using Xamarin.Forms;

namespace GARSALIX.Services
{
    // Zooms its content with a pinch, pans it while zoomed, and raises Swipe on a left or right swipe.
    public class PinchAndPanContainer : ContentView
    {
        /// <summary>
        /// currentScale accumulates across pinches; startScale is the content's scale when a pinch
        /// began; xOffset and yOffset hold the last committed translation.
        /// </summary>
        double currentScale = 1, startScale = 1, xOffset, yOffset;

        public event EventHandler<SwipedEventArgs> Swipe;

        public PinchAndPanContainer()
        {
            var pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinch);
            var pan = new PanGestureRecognizer();
            pan.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(pan);
            foreach (var direction in new[] { SwipeDirection.Left, SwipeDirection.Right })
            {
                var swipe = new SwipeGestureRecognizer { Direction = direction };
                swipe.Swiped += (sender, e) => Swipe?.Invoke(this, e);
                GestureRecognizers.Add(swipe);
            }
        }

        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                startScale = Content.Scale;
                // With the anchor at the top-left, scaling grows right and down, which is why the
                // translations below stay between a negative limit and zero.
                Content.AnchorX = 0;
                Content.AnchorY = 0;
            }
            if (e.Status == GestureStatus.Running)
            {
                // Each Running update reports a scale relative to the previous one, so the change
                // is added: with startScale 1 and e.Scale 1.1, 0.1 is added. The result never
                // drops below 1.
                currentScale += (e.Scale - 1) * startScale;
                currentScale = Math.Max(1, currentScale);
                // The pinch point, in the content's own units, stays where it is while the scale changes.
                double renderedX = Content.X + xOffset;
                double deltaX = renderedX / Width;
                double deltaWidth = Width / (Content.Width * startScale);
                double originX = (e.ScaleOrigin.X - deltaX) * deltaWidth;
                double renderedY = Content.Y + yOffset;
                double deltaY = renderedY / Height;
                double deltaHeight = Height / (Content.Height * startScale);
                double originY = (e.ScaleOrigin.Y - deltaY) * deltaHeight;
                double targetX = xOffset - (originX * Content.Width) * (currentScale - startScale);
                double targetY = yOffset - (originY * Content.Height) * (currentScale - startScale);
                // The clamp keeps the scaled content covering the view: at Content.Width 200 and
                // scale 2, TranslationX stays within -200 to 0.
                Content.TranslationX = Math.Min(0, Math.Max(targetX, -Content.Width * (currentScale - 1)));
                Content.TranslationY = Math.Min(0, Math.Max(targetY, -Content.Height * (currentScale - 1)));
                Content.Scale = currentScale;
            }
            if (e.Status == GestureStatus.Completed)
            {
                xOffset = Content.TranslationX;
                yOffset = Content.TranslationY;
            }
        }

        void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // Panning moves the picture only while it is zoomed, and never past its edges.
            if (Content == null || Content.Scale <= 1)
                return;
            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    // TotalX and TotalY run from the pan's start, so they are added to the saved
                    // offset, not to the current translation.
                    Content.TranslationX = Math.Min(0, Math.Max(xOffset + e.TotalX, -Content.Width * (Content.Scale - 1)));
                    Content.TranslationY = Math.Min(0, Math.Max(yOffset + e.TotalY, -Content.Height * (Content.Scale - 1)));
                    break;
                case GestureStatus.Completed:
                    xOffset = Content.TranslationX;
                    yOffset = Content.TranslationY;
                    break;
            }
        }
    }
}
