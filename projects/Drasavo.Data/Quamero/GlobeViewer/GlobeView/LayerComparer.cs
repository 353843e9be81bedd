/*
 * Treats two layer names as equal when AlphaNumericComparer ranks them equal. Hashing is by
 * length, so only names of the same length can match in hashed collections.
 */
using System.Collections.Generic;
using Drasavo.Data.General;

namespace Quamero.GlobeViewer.GlobeView
{
    public class LayerComparer : IEqualityComparer<string>
    {
        public bool Equals(string str1, string str2)
        {
            return new AlphaNumericComparer().Compare(str1, str2) == 0;
        }

        public int GetHashCode(string str)
        {
            return str.Length.GetHashCode();
        }
    }
}
