/*
 * Rounded card that, on each render, positions its optional icon and label inside its bounds and
 * draws them clipped to the card. It then overlays a bottom progress strip when Progress is
 * non-zero, and the closing base call draws any Children over everything else.
 */
using Quamero.SkiaUI.Utils.UI.Components.Generic;
using SkiaSharp;

namespace Quamero.SkiaUI.Utils.UI.Components
{
    public class Notification : UIElement
    {
        public Notification() : base()
        {
            // Set through the property, so this paint is the element's own and Dispose releases
            // it.
            Background = new SKPaint { Color = SKColor.Parse("#585D5E") };
        }

        public SKPaint CategoryPaint { get; set; }
        public float CornerRadius { get; set; }
        public SKColor ProgressBarFromColour { get; set; } = SKColor.Parse("#20A6C1");
        public SKColor ProgressBarToColour { get; set; } = SKColor.Parse("#32D7FF");
        public Icon Icon { get; set; }
        public Label Label { get; set; }
        public float Progress { get; set; } = 0;

        public override void Render(SKCanvas canvas)
        {
            // Draw Main Notification
            canvas.DrawRoundRect(Bounds, CornerRadius, CornerRadius, Background);

            // Runs every frame so the icon and label follow any change to Bounds since the last
            // render.
            CalculateLayout();

            if (Icon != null)
            {
                canvas.Save();
                canvas.ClipRect(Bounds, SKClipOperation.Intersect);
                Icon.Render(canvas);
                canvas.Restore();
            }

            if (Label != null)
            {
                canvas.Save();
                canvas.ClipRect(Bounds, SKClipOperation.Intersect);
                Label.Render(canvas);
                canvas.Restore();
            }

            if (Progress != 0)
            {
                // A 4-unit strip along the bottom edge: first a faint full-width track, then the
                // filled part on top.
                int height = 4;
                float y = Y + Height - height;

                using (var paint = new SKPaint())
                {
                    var rect = SKRect.Create(X, y, Width, height);

                    paint.Color = SKColors.White.WithAlpha(30);
                    canvas.DrawRoundRect(rect, 0, 0, paint);
                }

                // Progress Bar
                using (var paint = new SKPaint())
                {
                    // Progress 45 on a 200-wide card gives p 0.45 and a 90-wide fill; 150 clamps
                    // to full width, and negative values give zero width while the track still
                    // draws.
                    float p = System.Math.Max(0, System.Math.Min(Progress / 100, 1));
                    float w = Width * p;
                    var rect = SKRect.Create(X, y, w, height);

                    paint.IsAntialias = true;
                    paint.Color = ProgressBarFromColour;
                    paint.Shader = SKShader.CreateLinearGradient(
                        new SKPoint(rect.Left, rect.Top),
                        new SKPoint(rect.Right, rect.Bottom),
                        new SKColor[] { ProgressBarFromColour, ProgressBarToColour },
                        null,
                        SKShaderTileMode.Clamp
                    );
                    canvas.DrawRoundRect(rect, 0, 0, paint);
                }
            }

            base.Render(canvas);
        }

        private void CalculateLayout()
        {
            float x;
            float y;

            if (Icon != null)
            {
                // The icon sits half its width in from the left and is centred vertically using
                // its width, which equals its height for Icon's square bounds.
                x = Bounds.Left + (Icon.Width / 2);
                y = Bounds.MidY - (Icon.Width / 2);

                Icon.Bounds = SKRect.Create(x, y, Icon.Width, Icon.Height);
            }

            // With Value "0" the label is not repositioned, yet Render still draws it at whatever
            // bounds it already has.
            if (Label != null && Label.Value == "0")
            {
                return;
            }

            if (Label != null && Icon != null)
            {
                // The label starts two icon widths in; with a 24 icon that is Left+48, while the
                // icon spans Left+12 to Left+36.
                x = Bounds.Left + (Icon.Width * 2);
                y = Bounds.MidY - (Label.Height / 2);

                Label.Bounds = SKRect.Create(x, y, Label.Width, Label.Height);
            }

            if (Label != null && Icon == null)
            {
                // Without an icon, the label's own height serves as left padding.
                x = Bounds.Left + Label.Height;
                y = Bounds.MidY - (Label.Height / 2);

                Label.Bounds = SKRect.Create(x, y, Label.Width, Label.Height);
            }
        }
    }
}
