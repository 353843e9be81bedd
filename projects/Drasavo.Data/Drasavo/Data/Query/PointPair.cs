/*
 * Holds a found location This and an optional partner Other, as LineTester stores them:
 * intersections leave Other null, while proximity hits pair a point on one line with the matching
 * point on the other. Equality and hashing cover both points, so a HashSet keeps one copy of each
 * pair.
 */
using Drasavo.IO.Spatial;


namespace Drasavo.Data.Query
{
    public class PointPair
    {
        public PointPair(GPoint thisPoint, GPoint? otherPoint = null)
        {
            this.This = thisPoint;
            this.Other = otherPoint;
        }



        public GPoint This { get; set; }
        public GPoint? Other { get; set; }
        public bool IsIntersection
        {
            get
            {
                if (this.Other == null)
                    return true;
                else
                    return this.This.Equals(this.Other);
            }
        }


        public void SwapSafely()
        {
            if (Other == null) return;

            var pt = This;
            This = Other.Value;
            Other = pt;
        }


        /// <summary>
        /// A Nullable with no value hashes to 0, so a pair without Other hashes as This alone.
        /// </summary>
        public override int GetHashCode()
        {
            return this.This.GetHashCode() - this.Other.GetHashCode();
        }


        public override bool Equals(object obj)
        {
            if (obj is PointPair other)
            {
                if (this.This.Equals(other.This))
                {
                    return this.Other.Equals(other.Other);
                }
            }
            return false;
        }

        public override string ToString()
        {
            return $"{This}<->{Other} ({IsIntersection})";
        }
    }
}
