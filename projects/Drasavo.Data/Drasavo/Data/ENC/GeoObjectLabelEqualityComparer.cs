using System.Collections.Generic;

using Quamero.Data.IHO;

namespace Drasavo.Data.ENC
{
    /// <summary>
    /// Compares object labels by value without boxing, for the label sets of the validator.
    /// </summary>
    public class GeoObjectLabelEqualityComparer : IEqualityComparer<GeoObjectLabel>
    {
        public bool Equals(GeoObjectLabel x, GeoObjectLabel y)
        {
            return x == y;
        }

        public int GetHashCode(GeoObjectLabel obj)
        {
            return (int)obj;
        }
    }
}
