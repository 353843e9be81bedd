/*
 * Extracts coordinates from well-known-text geometry strings with two regular expressions. One
 * finds space-separated points with optional Z and M values; the other finds a run of
 * parenthesised coordinate lists. Every parsed point becomes a four-element array of x, y, z and
 * m, with z and m null when absent or written as NULL. Line strings are parsed by cutting out each
 * parenthesised list and passing it to the point parser.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Drasavo.Data.Utils
{
    public static class WKTHelper
    {
        /// <summary>
        /// The options i, n and x make matching case-insensitive, keep only named groups as
        /// captures, and ignore pattern whitespace and # comments. Each repetition of the outer
        /// group adds one capture to linestring.
        /// </summary>
        private const string _lineStringsRegexPattern = @"(?inx)
(
        \(
        (?<linestring>
                
                (
                        # Individual point
                        # X
                        [-\d\.]+
                        \s+
                        # Y
                        [-\d\.]+
                        # Optional Z and M
                        (\s+
                                # Z
                                ([-\d\.]+|(NULL))
                                # M
                                (\s+([-\d\.]+|(NULL)))?
                                
                        )?
                        (,\s*)?
                )+
        )
        \)(,\s*)?
)+";

        /// <summary>
        /// Matches are not anchored, so text around the numbers, such as a geometry keyword, is
        /// skipped.
        /// </summary>
        private const string _pointRegexPattern = @"(?inx)
        (?<x>\-?\d+(\.\d+)?)
        \s+
        (?<y>\-?\d+(\.\d+)?)
        # Optional Z and M
        (\s+
                # Z
                (?<z>(\-?\d+(\.\d+)?)|(NULL))
                # M
                (\s+
                        (?<m>(\-?\d+(\.\d+)?)|(NULL))
                )?
                
        )?";

        private static readonly Regex _lineStringsRegex = new Regex(_lineStringsRegexPattern);
        private static readonly Regex _pointRegex = new Regex(_pointRegexPattern);

        public static bool TryParsePoint(this string wkt, out double?[] point)
        {
            // Only the first point in the string is used.
            var match = _pointRegex.Match(wkt);
            return TryMatchToPoint(match, out point);
        }

        private static bool TryMatchToPoint(this Match match, out double?[] point)
        {
            point = null;
            double? x = default(double?);
            double? y = default(double?);
            double? z = default(double?);
            double? m = default(double?);

            var groups = match.Groups;
            var result = false;

            var group = groups["x"];
            // The Number style with the invariant culture accepts a leading sign and a dot as the
            // decimal point, whatever the current culture.
            double d;
            if (!group.Success || !double.TryParse(group.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                return false;

            x = d;
            group = groups["y"];
            if (!group.Success || !double.TryParse(group.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                return false;

            y = d;
            result = true;

            var values = new List<double?>(new[] { x, y });

            // A Z or M written as NULL matches the group but fails TryParse, so it stays null: 1.5
            // -2 NULL 7 gives [1.5, -2, null, 7].
            group = groups["z"];
            if (group.Success && double.TryParse(group.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                z = d;
            group = groups["m"];

            if (group.Success && double.TryParse(group.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                m = d;

            values.Add(z);
            values.Add(m);

            point = values.ToArray();
            return result;
        }

        /// <summary>
        /// Try to parse a group of comma-separated and space-delimited points.
        /// </summary>
        public static bool TryParsePoints(this string wkt, out double?[][] points)
        {
            points = null;

            // Any point that fails to parse rejects the whole string and leaves points null; a
            // string with no points returns true with an empty array.
            var matches = _pointRegex.Matches(wkt);
            var retVal = new List<double?[]>();

            foreach (Match match in matches)
            {
                double?[] coordinate;
                if (TryMatchToPoint(match, out coordinate))
                {
                    retVal.Add(coordinate);
                }
                else
                    return false;
            }

            points = retVal.ToArray();

            return true;
        }

        /// <summary>
        /// Try parse a wkt line string
        /// </summary>
        public static bool TryParseLineStrings(this string wkt, out double?[][][] line)
        {
            line = null;
            if (string.IsNullOrEmpty(wkt))
                return false;

            // Only the first match is used, but its linestring group keeps the capture from every
            // repetition. For MULTILINESTRING ((0 0, 1 1), (2 2, 3 3)) the captures are "0 0, 1 1"
            // and "2 2, 3 3", and each becomes a two-point array.
            var match = _lineStringsRegex.Match(wkt);
            if (!match.Success)
                return false;

            var retVal = new List<double?[][]>();

            foreach (Capture capture in match.Groups["linestring"].Captures)
            {
                double?[][] coordinates;
                if (TryParsePoints(capture.Value, out coordinates))
                    retVal.Add(coordinates);
                else
                    return false;
            }

            line = retVal.ToArray();

            return true;
        }
    }
}
