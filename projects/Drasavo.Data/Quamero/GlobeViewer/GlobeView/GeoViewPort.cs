using Drasavo.IO.Spatial;
using Drasavo.Data;
using System;


namespace Quamero.GlobeViewer.GlobeView
{
    /// <summary>
    /// Y grows upward, so Bottom is Top minus Height: with top 50 and height 10, Bottom is 40.
    /// </summary>
    public class GeoViewport
    {
        //        the viewport is defined with the top left corner ( Viewport.topleft)
        //        and the dimension so it's easier to be portable to alternatives 
        //        where only the dimesion is changed upon scale or zooming

        //        the graphics system should require only the dimension to work

        private GPoint topLeft;
        private Size size;

        public GeoViewport(GeoViewport viewport)
        {
            this.topLeft = viewport.topLeft;
            this.size = new Size (viewport.Width, viewport.Height);
        }

        /// <summary>
        /// Abs keeps the size positive in any corner order, but topLeft is stored as given, so it
        /// must really be the top-left corner. Corners (10,50) and (30,40) give width 20 and height
        /// 10.
        /// </summary>
        public GeoViewport(GPoint topLeft, GPoint bottomRight)
        {
            this.topLeft = topLeft;
            size = new Size(Math.Abs(bottomRight.x - topLeft.x), Math.Abs(topLeft.y - bottomRight.y));
        }

        /// <summary>
        /// top is the upper edge, and height extends downward from it.
        /// </summary>
        public GeoViewport(double left,double top,double width,double height)
        {
            topLeft = new GPoint(left, top);
            size =new Size(width,height);
        }

        public GPoint TopLeft
        {
            get { return this.topLeft; }

            set { this.topLeft = value; }
        }

        public GPoint  BottomRight
        {
            get { return new GPoint(this.topLeft.x +size.Width , this.topLeft.y -size.Height ); }
        }

        public double  Left
        {
            get { return this.topLeft.x; }
        }

        public double  Right
        {
            get { return (this.topLeft.x +size.Width); }
        }

        public double  Top
        {
            get { return   this.topLeft.y; }
        }

        public double Bottom
        {
            get { return (this.topLeft.y -size.Height ); }
        }

        public double Width
        {
            get { return this.size.Width; }
            set { this.size.Width = value;}
        }

        public double Height
        {
            get { return this.size.Height; }
            set { this.size.Height = value; }
        }

        public GPoint Centre
        {
            // With left 10, top 50, width 20 and height 10, the centre is (20, 45).
            get { return new GPoint(this.topLeft.x +size.Width * 0.5,  this.topLeft.y -size.Height * 0.5); }
        }

    }
}
