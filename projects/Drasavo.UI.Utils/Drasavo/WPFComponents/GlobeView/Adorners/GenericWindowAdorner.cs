/*
 * A WPF adorner that draws a semi-transparent rounded box with bold black text along the top of
 * its adorned element. One constructor anchors the box so its right edge sits at the element's
 * horizontal centre. The other places it flush right and shifts it left by xOffset when drawing.
 * Each element resize recomputes WindowsPoint, and setting WindowsPoint or Text invalidates the
 * visual so OnRender redraws it. Every construction overwrites the static TheAdorner, so it refers
 * to the most recently created instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Drasavo.WPFComponents.GlobeView.Adorners
{
    public class GenericWindowAdorner : Adorner
    {
        /// <summary>
        /// Set only by the offset constructor; otherwise 0, so no shift is applied.
        /// </summary>
        private int xOffset;
        private bool flushRight;
        static Pen pen;

         Brush brush = Brushes.Transparent;
         
        Point windowsPoint = new Point(0, 0);
        private string text;
        private int width = 280; 
        private int height = 40;
        private int cornerRadius = 10;
        private int textOffset = 20; 

        /// <summary>
        /// Holds whichever instance was constructed last.
        /// </summary>
        public static GenericWindowAdorner TheAdorner { get; private set; }

        public Point WindowsPoint
        {
            get { return windowsPoint; }
            set { windowsPoint = value; this.InvalidateVisual(); }
        }

        public string Text
        {
            get { return text; }
            set { text = value; this.InvalidateVisual(); }

        }

        int MaxTextWidth = 800; 
        int MaxTextHight = 240;

        /// <summary>
        /// The adorned element must be a FrameworkElement, because the result of the as cast is
        /// used directly to subscribe to SizeChanged.
        /// </summary>
        public GenericWindowAdorner(UIElement adornedElement) :base(adornedElement)
        {
            // Drawing outside the adorner's bounds is clipped.
            this.ClipToBounds = true;
            
            // Example: an element 1000 wide gives X = 500 - 280 = 220, so the 280-wide box spans
            // 220 to 500.
            this.windowsPoint = new Point(adornedElement.RenderSize.Width/2 - width, 0);
           
            (adornedElement as FrameworkElement).SizeChanged += GenericWindowAdorner_SizeChanged;

            GenericWindowAdorner.TheAdorner = this;
        }

        public GenericWindowAdorner(UIElement adornedElement, int offset) : base(adornedElement)
        {
            this.xOffset = offset;
            this.flushRight = true;

            this.ClipToBounds = true;

            // Here the box starts flush right, and the size handler keeps it flush right.
            this.windowsPoint = new Point(adornedElement.RenderSize.Width - width, 0);

            (adornedElement as FrameworkElement).SizeChanged += GenericWindowAdorner_SizeChanged;

            GenericWindowAdorner.TheAdorner = this;
        }

        public void ToggleVisibity(Visibility visiblity)
        {
            Visibility = visiblity;
        }


        /// <summary>
        /// Hidden becomes Visible; Visible or Collapsed becomes Hidden.
        /// </summary>
        public void ToggleVisibity()
        {
            if( Visibility == Visibility.Hidden)
            {
                Visibility = Visibility.Visible;
            }else
            {
                Visibility = Visibility.Hidden;
            }
        }

        void GenericWindowAdorner_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UIElement element = sender as UIElement;

            // Same rule as the constructor that made the adorner; xOffset is not applied here but
            // subtracted when drawing the box and its text.
            WindowsPoint = new Point(flushRight ? element.RenderSize.Width - width : element.RenderSize.Width/2 - width, 0);
        }


        SolidColorBrush transparentBackgroundBrush; 
        public SolidColorBrush TransparentBackgroundBrush
        {
            get
            {
                // Created once per instance and frozen, which makes it immutable and lets WPF skip
                // change tracking.
                if (transparentBackgroundBrush == null)
                {
                    transparentBackgroundBrush = new SolidColorBrush(Colors.DarkSlateGray);
                    transparentBackgroundBrush.Opacity = 0.3;
                    transparentBackgroundBrush.Freeze();
                }
                return transparentBackgroundBrush;

            }
        }

        /// <summary>
        /// Returns null for a null or empty string, and OnRender checks for that.
        /// </summary>
        public FormattedText GetFormattedText(int fontSize, Brush brush, string testString)
        {
            FormattedText formattedText = null;

            if (!string.IsNullOrEmpty(testString))
            {
                formattedText = new FormattedText(
                 testString,
                 CultureInfo.GetCultureInfo("en-us"),
                 FlowDirection.LeftToRight,

                 new Typeface("Verdana"),

                 fontSize,
                 brush);

                // Converts points to device-independent pixels, overriding the constructor size:
                // 14 becomes 14 × 96 / 72 ≈ 18.67.
                formattedText.SetFontSize(fontSize * (96.0 / 72.0));

                formattedText.SetFontWeight(FontWeights.Bold);


                TextEffect shapeTextEffect = new TextEffect();

                formattedText.SetForegroundBrush(brush);
            }

            return formattedText;
        }

        /// <summary>
        /// Example: width 1000, flush right, offset 50. WindowsPoint.X = 720, so the box spans 670
        /// to 950 and the text starts at (690, 10).
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            Int32 fontSize = 14;

            // The box shifts left by xOffset, and the text below with it.
            var myRect = new Rect(new Point(WindowsPoint.X - xOffset, WindowsPoint.Y), new Size(width, height));

            drawingContext.DrawRoundedRectangle(TransparentBackgroundBrush, pen, myRect, cornerRadius, cornerRadius);

            // A null Text formats to an empty string, so only the box is drawn.
            String presentationText  =  string.Format("{0}", Text);

            FormattedText formattedText = GetFormattedText(fontSize, new SolidColorBrush(Colors.Black),  presentationText);

            if (formattedText != null)
            {
                // These limits exceed the 280 by 40 box: text wraps at 800 wide, and lines past
                // 240 high are cut.
                formattedText.MaxTextWidth = MaxTextWidth; 
                formattedText.MaxTextHeight = MaxTextHight;

                // The text starts 20 to the right of the box's left edge and 10 below its top.
                Point textPoint = new Point(WindowsPoint.X - xOffset + textOffset, WindowsPoint.Y + 10);

                drawingContext.DrawText(formattedText, textPoint);
            }
        }
        /// <summary>
        /// One frozen 1-pixel black outline pen is shared by every instance.
        /// </summary>
        static GenericWindowAdorner()
        {
            pen = new Pen(Brushes.Black, 1.0);
            pen.Freeze();
        }
    }
}
