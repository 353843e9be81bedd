/*
 * Clips a line segment to an axis-aligned rectangle using the Cohen–Sutherland outcode method.
 * Each endpoint gets a zone code, built as bit flags, that says which sides of the rectangle it
 * lies beyond. The loop accepts the segment when both codes are empty and rejects it when the
 * codes share a side. Otherwise it moves one outside endpoint onto the crossed border line and
 * recomputes that endpoint's code. The result is the clipped pair, or null when no part of the
 * segment lies inside.
 */
using Drasavo.Data.Navigation;
using Drasavo.Data.Utils;
using Drasavo.IO.Spatial;


namespace Drasavo.Data.Query
{
    //
    // This algorithm is based on ClipRect in Graphics Gems by Andrew Glassner
    // http://tog.acm.org/resources/GraphicsGems/gems/ClipCohen.c
    //
    public class LHRectClipper
    {

        #region -- Fields

        /// <summary>
        /// A y smaller than top counts as Above and a y larger than bottom counts as Below, so top
        /// must be the smaller y and the rectangle spans top..bottom in y.
        /// </summary>
        public double top;
        public double left;
        public double bottom;
        public double right;

        #endregion

        #region -- Constructors

        public LHRectClipper(GBounds bounds)
            : this(bounds.left, bounds.top, bounds.right, bounds.bottom)
        { }


        public LHRectClipper(double left, double top, double right, double bottom)
        {
            this.top = top;
            this.left = left;
            this.bottom = bottom;
            this.right = right;
        }

        #endregion



        #region -- Methods

        public (GPoint start, GPoint end)? Clip(GPoint start, GPoint end)
        {
            return this.Clip(start.x, start.y, end.x, end.y);
        }


        public (GPoint start, GPoint end)? Clip(double xStart, double yStart, double xEnd, double yEnd)
        {
            // x and y are classified separately and then OR-ed together, so a point beyond both
            // the left edge and the top edge gets Left|Above.
            Zone ComputeZone(double x, double y)
            {
                Zone zone = Zone.Inside;

                if (x < this.left)
                    zone = Zone.Left;
                else if (x > this.right)
                    zone = Zone.Right;

                if (y < this.top)
                    zone |= Zone.Above;
                else if (y > this.bottom)
                    zone |= Zone.Below;

                return zone;
            }

            // test for easy accept or reject
            Zone startZone = ComputeZone(xStart, yStart);
            Zone endZone = ComputeZone(xEnd, yEnd);
            // Example with left=0, top=0, right=10, bottom=10 and segment (-5,5)->(5,5): start is
            // Left and end is Inside, so start moves to y=5+0*(5-0)/10=5, x=0. It becomes Inside,
            // and the next pass returns (0,5)-(5,5).
            while (true)
            {
                // completely inside
                if ((startZone | endZone) == Zone.Inside)
                    return (new GPoint(xStart, yStart), new GPoint(xEnd, yEnd));

                // completely outside
                if ((startZone & endZone) != 0)
                    return null;

                // failed both tests, so calculate the line segment to clip
                Zone zone = startZone != Zone.Inside ? startZone : endZone;
                double x = 0;
                double y = 0;

                // find point outside clipping border
                if ((zone & Zone.Above) != 0)
                {
                    x = xStart + (xEnd - xStart) * (this.top - yStart) / (yEnd - yStart);
                    y = this.top;
                }
                else if ((zone & Zone.Below) != 0)
                {
                    x = xStart + (xEnd - xStart) * (this.bottom - yStart) / (yEnd - yStart);
                    y = this.bottom;
                }
                else if ((zone & Zone.Right) != 0)
                {
                    y = yStart + (yEnd - yStart) * (this.right - xStart) / (xEnd - xStart);
                    x = this.right;
                }
                else if ((zone & Zone.Left) != 0)
                {
                    y = yStart + (yEnd - yStart) * (this.left - xStart) / (xEnd - xStart);
                    x = this.left;
                }


                // clip line segment
                if (zone == startZone)
                {
                    xStart = x;
                    yStart = y;
                    startZone = ComputeZone(xStart, yStart);
                }
                else
                {
                    xEnd = x;
                    yEnd = y;
                    endZone = ComputeZone(xEnd, yEnd);
                }

            }
        }


        #endregion

    }
}
