using System;
using System.Collections.Generic;

namespace Drasavo.Data.General
{
    /// <summary>
    /// Orders strings with their digit runs compared as numbers, so "Layer 2" comes before
    /// "Layer 10". Other characters compare ordinally; null sorts first.
    /// </summary>
    public class AlphaNumericComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            if (ReferenceEquals(x, y))
                return 0;
            if (x == null)
                return -1;
            if (y == null)
                return 1;

            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int startX = i, startY = j;
                    while (i < x.Length && char.IsDigit(x[i]))
                        i++;
                    while (j < y.Length && char.IsDigit(y[j]))
                        j++;
                    string runX = x.Substring(startX, i - startX).TrimStart('0');
                    string runY = y.Substring(startY, j - startY).TrimStart('0');
                    // A longer run without leading zeros is the larger number.
                    int result = runX.Length.CompareTo(runY.Length);
                    if (result == 0)
                        result = string.CompareOrdinal(runX, runY);
                    if (result != 0)
                        return result;
                }
                else
                {
                    int result = x[i].CompareTo(y[j]);
                    if (result != 0)
                        return result;
                    i++;
                    j++;
                }
            }
            return (x.Length - i).CompareTo(y.Length - j);
        }
    }
}
