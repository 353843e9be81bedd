/*
 * Draws a latitude and longitude grid over the globe view's current bounds. Render picks one step
 * size from the horizontal span of the bounds with GetIncrement and starts the first meridian and
 * parallel at multiples of that step with CeilingNumber. It converts each grid line's geographic
 * end points to pixels through the globe presenter and collects lines and labels, then draws them
 * in two passes. Label text comes from FormatLatLong, which trims degree-minute-second text to
 * suit the step and adds a hemisphere letter. The colour, density and font properties raise
 * PropertyChanged when set to a different value.
 */
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Quamero.SkiaUI.GlobeViewer;
using SkiaSharp;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Quamero.SkiaUI.Utils.Adorners
{
    /// <summary>
    /// Provides a meridians and parallels adorner.
    /// </summary>
    /// <seealso cref="GlobeViewer.AdornerBase" />
    /// <seealso cref="INotifyPropertyChanged" />
    public partial class GraticuleAdorner : AdornerBase, INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GraticuleAdorner"/> class.
        /// </summary>
        /// <param name="globePresenter">The globe presenter.</param>
        public GraticuleAdorner(GlobePresenter globePresenter)
            : base(globePresenter)
        {
            // The presenter is kept here as well as passed to the base, because Render reads its
            // Bounds and maps geographic points to pixels with it.
            this.globePresenter = globePresenter;
            this.intervals = new Collection<double>();
            // The intervals must be filled before any Render, because GetIncrement reads the last
            // entry when no interval fits.
            this.SetDefaultIntervals();
            this.GraticuleColour = SKColors.Gray;
            this.GraticuleLabelColour = SKColors.Black;
            // A density of 10 divides the horizontal span by ten before the result is matched to a
            // listed interval.
            this.GraticuleDensity = 10;
            this.FontFamily = "Calibri";
            this.FontSize = 10;
        }

        #endregion Constructors

        #region Public Events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public Events

        #region Public Properties

        /// <summary>
        /// Gets or sets a value representing the graticule colour.
        /// </summary>
        public SKColor GraticuleColour
        {
            get
            {
                return this.graticuleColour;
            }

            set
            {
                if (this.graticuleColour == value)
                {
                    return;
                }

                this.graticuleColour = value;
                this.RaisePropertyChangedNotification("GraticuleColour");
            }
        }

        /// <summary>
        /// Gets or sets the graticule density.
        /// </summary>
        /// <value>
        /// The graticule density.
        /// </value>
        public int GraticuleDensity
        {
            get
            {
                return this.graticuleDensity;
            }

            set
            {
                if (this.graticuleDensity == value)
                {
                    return;
                }

                this.graticuleDensity = value;
                this.RaisePropertyChangedNotification("GraticuleDensity");
            }
        }

        /// <summary>
        /// Gets or sets the size of the font.
        /// </summary>
        public int FontSize
        {
            get
            {
                return this.fontSize;
            }

            set
            {
                if (Math.Abs(this.fontSize - value) < 0)
                {
                    return;
                }

                this.fontSize = value;
                this.RaisePropertyChangedNotification("FontSize");
            }
        }

        /// <summary>
        /// Gets or sets the font family.
        /// </summary>
        public string FontFamily
        {
            get
            {
                return this.fontFamily;
            }

            set
            {
                if (object.Equals(this.fontFamily, value))
                {
                    return;
                }

                this.fontFamily = value;
                this.RaisePropertyChangedNotification("FontFamily");
            }
        }

        #endregion Public Properties

        #region Protected Properties

        /// <summary>
        /// Gets or sets a value representing the graticule label colour.
        /// </summary>
        protected SKColor GraticuleLabelColour
        {
            get
            {
                return this.graticuleLabelColour;
            }

            set
            {
                if (this.graticuleLabelColour == value)
                {
                    return;
                }

                this.graticuleLabelColour = value;
                this.RaisePropertyChangedNotification("GraticuleLabelColour");
            }
        }

        #endregion Protected Properties

        #region Protected Methods

        /// <summary>
        /// Raises the property changed notification.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void RaisePropertyChangedNotification([CallerMemberName] string propertyName = null)
        {
            // The setters in this class pass the property name explicitly, so CallerMemberName
            // only fills it when a caller omits it.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Protected Methods

        #region Public Methods

        /// <summary>
        /// Renders the graticule onto the specified canvas.
        /// </summary>
        /// <param name="canvas">The canvas.</param>
        public override void Render(SKCanvas canvas)
        {
            // A disabled adorner draws nothing and skips all the coordinate work below.
            if (!this.IsEnabled)
            {
                return;
            }

            var currentExtent = this.globePresenter.Bounds;
            var left = currentExtent.left;
            var right = currentExtent.right;
            var min = currentExtent.bottom;
            var max = currentExtent.top;
            // One step serves both meridians and parallels, and it comes only from the horizontal
            // span, so the number of parallels grows or shrinks with the latitude span of the
            // view.
            var increment = this.GetIncrement(Math.Abs(left - right), this.graticuleDensity);
            var gridLines = new Collection<GraticuleLine>();
            var gridLabels = new Collection<GraticuleLabel>();
            // Meridians begin at the first multiple of the step at or after the left edge; for
            // example, left -7.3 with step 5 gives -5, then 0 and 5, up to right.
            var start = CeilingNumber(left, increment);
            while (start <= right)
            {
                // Each meridian runs from the top (max) to the bottom (min) of the bounds, and its
                // label is anchored at the top end pA.
                var tpA = this.globePresenter.GetPixelPoint(new GPoint(start, max));
                var tpB = this.globePresenter.GetPixelPoint(new GPoint(start, min));
                var pA = PointAdapter.Convert(tpA);
                var pB = PointAdapter.Convert(tpB);
                gridLines.Add(new GraticuleLine(pA, pB));
                gridLabels.Add(new GraticuleLabel(FormatLatLong(start, LineType.Meridian, increment), pA));

                start += increment;
            }

            // Parallels use the same snapping from the bottom edge, run from the right edge to the
            // left edge, and are labelled at the left end pB.
            start = CeilingNumber(min, increment);
            while (start <= max)
            {
                var tpA = this.globePresenter.GetPixelPoint(new GPoint(right, start));
                var tpB = this.globePresenter.GetPixelPoint(new GPoint(left, start));
                var pA = PointAdapter.Convert(tpA);
                var pB = PointAdapter.Convert(tpB);
                gridLines.Add(new GraticuleLine(pA, pB));
                gridLabels.Add(new GraticuleLabel(FormatLatLong(start, LineType.Parallel, increment), pB));
                start += increment;
            }

            // One paint is shared by every line and is disposed once the loop ends.
            using (var pen = new SKPaint()
            {
                Color = this.GraticuleColour.AddAlphaTo(50),
                IsStroke = true,
                StrokeWidth = 1.0F
            })
            {
                foreach (var g in gridLines)
                {
                    canvas.DrawLine(g.A, g.B, pen);
                }
            }

            // DrawLabel does the text drawing, and all labels share this brush.
            using (var brush = new SKPaint { Color = this.GraticuleLabelColour })
            {
                foreach (var g in gridLabels)
                {
                    this.DrawLabel(canvas, brush, g);
                }
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Returns the smallest multiple of interval that is at or above number, using
        /// IEEERemainder, whose remainder lies between -interval/2 and interval/2. For 7.3 and 5
        /// the remainder is 2.3, giving 7.3-2.3+5=10. For 8.5 and 5 the remainder is -1.5, giving
        /// 8.5+1.5=10. For -7.3 and 5 the remainder is -2.3, giving -5. A remainder of zero returns
        /// number unchanged.
        /// </summary>
        private static double CeilingNumber(double number, double interval)
        {
            var r = Math.IEEERemainder(number, interval);
            if (r > 0.0)
            {
                return number - r + interval;
            }
            else if (r < 0.0)
            {
                return number + Math.Abs(r);
            }

            return number;
        }

        /// <summary>
        /// Builds a label such as 12° 30' 45" for a grid value, shortens it to the precision the
        /// step needs, and adds E, W, N or S. Any exception during this produces "N/A".
        /// </summary>
        private static string FormatLatLong(double value, LineType lineType, double increment)
        {
            string s;

            try
            {
                if (lineType == LineType.Meridian)
                {
                    // Meridian values are wrapped into -180..180, so a bounds value of 190 is
                    // labelled as -170 W.
                    while (value < -180.0)
                    {
                        value += 360.0;
                    }

                    while (value > 180.0)
                    {
                        value -= 360.0;
                    }
                }

                // Only parallels can still be beyond ±180 here, since meridians were wrapped
                // above; such values get a bare dot.
                if (Math.Abs(value) > 180.0)
                {
                    return ".";
                }

                var deg = GeogPosition.AbsAngle_Deg_Part(value);
                var min = GeogPosition.AbsAngle_Min_Part(value);
                var sec = GeogPosition.AbsAngle_Sec_Part(value);

                // The minute and second parts are padded to two digits, so the tail after the
                // degree sign has a fixed width that the trimming below depends on.
                s = string.Format(CultureInfo.InvariantCulture, "{0:0}° {1:00}\' {2:00}\"", deg, min, sec);

                // With steps of 1 or more, the last nine characters are removed, turning 12° 30'
                // 45" into 12. With steps from 0.1 up to 1, the last five are removed, giving 12°
                // 30. Smaller steps keep the full text.
                if (increment >= 1)
                {
                    s = s.Substring(0, s.Length - 9);
                }
                else if (increment >= 0.1)
                {
                    s = s.Substring(0, s.Length - 5);
                }

                if (lineType == LineType.Meridian)
                {
                    // Zero and exactly ±180 get no hemisphere letter.
                    if (value > 0 && value < 180)
                    {
                        s += " E";
                    }
                    else if (value < 0 && value > -180)
                    {
                        s += " W";
                    }
                }

                if (lineType == LineType.Parallel)
                {
                    if (value > 0)
                    {
                        s += " N";
                    }
                    else if (value < 0)
                    {
                        s += " S";
                    }
                }
            }
            catch
            {
                // Any exception raised while formatting, including one from the GeogPosition
                // helpers, falls back to this text.
                s = "N/A";
            }

            return s;
        }

        /// <summary>
        /// Divides the span by the density and returns the first listed interval strictly greater
        /// than the result. For a span of 37 and density 10, 3.7 gives 5; for a span of 0, it gives
        /// 0.0005.
        /// </summary>
        private double GetIncrement(double currentExtentWidth, double divisor)
        {
            var rawInterval = currentExtentWidth / divisor;
            // FirstOrDefault only finds the smallest fitting interval because the list is in
            // ascending order, and it returns 0 when nothing fits.
            var value = this.intervals.FirstOrDefault(interval => rawInterval < interval);
            // A zero result means the raw interval is 50 or more, or it is NaN after a
            // zero-by-zero division, so the largest interval, 50, is used instead.
            if (Math.Abs(value - 0.0) <= 0)
            {
                value = this.intervals[this.intervals.Count - 1];
            }

            return value;
        }

        /// <summary>
        /// The steps are in degrees and must stay in ascending order for GetIncrement. Because none
        /// is zero, the grid loops in Render always advance.
        /// </summary>
        private void SetDefaultIntervals()
        {
            this.intervals.Add(0.0005);
            this.intervals.Add(0.001);
            this.intervals.Add(0.002);
            this.intervals.Add(0.005);
            this.intervals.Add(0.01);
            this.intervals.Add(0.02);
            this.intervals.Add(0.05);
            this.intervals.Add(0.1);
            this.intervals.Add(0.2);
            this.intervals.Add(0.5);
            this.intervals.Add(1);
            this.intervals.Add(2);
            this.intervals.Add(5);
            this.intervals.Add(10);
            this.intervals.Add(20);
            this.intervals.Add(40);
            this.intervals.Add(50);
        }

        #endregion Private Methods

        #region Private Fields

        private readonly GlobePresenter globePresenter;
        /// <summary>
        /// Ordered candidate step sizes, filled once by SetDefaultIntervals.
        /// </summary>
        private readonly Collection<double> intervals;
        private int graticuleDensity;
        private SKColor graticuleColour;
        private SKColor graticuleLabelColour;
        private string fontFamily;
        private int fontSize;

        #endregion Private Fields

        #region Private Structs

        /// <summary>
        /// A grid line whose two end points are already in pixel coordinates.
        /// </summary>
        private struct GraticuleLine
        {
            public readonly SKPoint A;
            public readonly SKPoint B;

            public GraticuleLine(SKPoint A, SKPoint B)
            {
                this.A = A;
                this.B = B;
            }
        }

        /// <summary>
        /// Holds label text and a position shifted 5 pixels right and down from the line end point
        /// it labels.
        /// </summary>
        private struct GraticuleLabel
        {
            private readonly int Offset;
            public readonly string Label;
            public readonly SKPoint Position;

            public GraticuleLabel(string label, SKPoint point)
            {
                this.Offset = 5;
                this.Label = label;
                this.Position = new SKPoint(point.X + this.Offset, point.Y + this.Offset);
            }
        }

        #endregion Private Structs

        /// <summary>
        /// Selects how FormatLatLong handles a value: meridians are wrapped and get E or W, and
        /// parallels get N or S.
        /// </summary>
        private enum LineType
        {
            Meridian,
            Parallel
        }
    }
}
