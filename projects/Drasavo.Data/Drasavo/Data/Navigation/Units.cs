/*
 * Converts distances and speeds between unit symbols by looking up a factor keyed on the two
 * symbols joined together. For example, NM to km uses the key "NMkm" and turns 2 into 3.704.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Drasavo.Data.Navigation
{
    public static class Units
    {
        public const string Tonnes = "t";          

        public const string NauticalMiles = "NM";
        /// <summary>
        /// "nm" and "nmi (arc)" have no entries in either table, so conversions that use nmi or
        /// ArcMinutes fail unless both units are the same.
        /// </summary>
        public const string nmi = "nm";
        public const string Cables = "cable";
        public const string ArcMinutes = "nmi (arc)";

        public const string Metres = "m";
        public const string m = "m";
        public const string KM = "km";
        public const string km = "km";

        public const string Knots     = "kn";
        public const string KPH       = "km/h";
        public const string MPS       = "m/s";

        public const string TrueDegrees = "° (true)";
        public const string TrueDegreesShort = "°T";
        public const string DegreesShort = "°";
        public const string RelativeDegrees = "° (rel)";


        public static bool Distance(double input, string from, string to, ref double output)
        {
            return Convert(distanceConverter, input, from, to, ref output);
        }

        public static bool Speed(double input, string from, string to, ref double output)
        {
            return Convert(speedConverter, input, from, to, ref output);
        }

        static bool Convert(Dictionary<string, double> table, double input,
                                string from, string to, ref double output)
        {
            // Equal symbols return the input unchanged and true, even for an unknown unit. An
            // unknown pair returns false and leaves output as it was. Keys are case-sensitive.
            if (from == to)
            {
                output = input;
                return true;
            }
            string key = from + to;
            double value;
            if (table.TryGetValue(key, out value))
            {
                output = value * input;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each factor multiplies an input given in the from unit, and every pair has its reverse;
        /// for example, km to cables is 1/0.1852, about 5.3996.
        /// </summary>
        static Dictionary<string, double> distanceConverter = new Dictionary<string, double> {
            { NauticalMiles + KM, 1.852},
            { NauticalMiles + Cables, 10.0},
            { NauticalMiles + Metres, 1852.0},

            { KM + NauticalMiles, 1.0 / 1.852},
            { KM + Metres, 1000.0},
            { KM + Cables, 5.399568034557236},

            { Metres + NauticalMiles, 1.0 / 1852.0},
            { Metres + KM, 0.001},
            { Metres + Cables, 1.0 / 185.2},

            { Cables + NauticalMiles, 0.1},
            { Cables + KM, 0.1852},
            { Cables + Metres, 185.2}
        };

        /// <summary>
        /// Knots to m/s is 1852/3600, about 0.5144, and its reverse is about 1.9438.
        /// </summary>
        static Dictionary<string, double> speedConverter = new Dictionary<string, double> {
            { Knots + KPH, 1.852},
            { Knots + MPS, 0.51444444444},
                           
            { KPH + Knots, 1.0 / 1.852},
            { KPH + MPS, 0.277778},
            
            { MPS + Knots, 1.943844492457398},
            { MPS + KPH, 3.6}            
        };
    }
}
