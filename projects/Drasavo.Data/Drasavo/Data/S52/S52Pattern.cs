/*
 * Declares a fixed set of pattern names as public string constants, each equal to its own field
 * name. Names finds these constants by reflection on first use, caches them in a static array and
 * returns that array.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Drasavo.Data.S52
{
    public class S52Pattern
    {
        public const string AIRARE02 = "AIRARE02";
        public const string DIAMOND1 = "DIAMOND1";
        public const string DQUALA11 = "DQUALA11";
        public const string DQUALA21 = "DQUALA21";
        public const string DQUALB01 = "DQUALB01";
        public const string DQUALC01 = "DQUALC01";
        public const string DQUALD01 = "DQUALD01";
        public const string DQUALU01 = "DQUALU01";
        public const string DRGARE01 = "DRGARE01";
        public const string FOULAR01 = "FOULAR01";
        public const string FSHFAC03 = "FSHFAC03";
        public const string FSHFAC04 = "FSHFAC04";
        public const string FSHHAV02 = "FSHHAV02";
        public const string ICEARE04 = "ICEARE04";
        public const string MARCUL02 = "MARCUL02";
        public const string MARSHES1 = "MARSHES1";
        public const string NODATA03 = "NODATA03";
        public const string OVERSC01 = "OVERSC01";
        public const string PRTSUR01 = "PRTSUR01";
        public const string QUESMRK1 = "QUESMRK1";
        public const string RCKLDG01 = "RCKLDG01";
        public const string SNDWAV01 = "SNDWAV01";
        public const string TSSJCT02 = "TSSJCT02";
        public const string VEGATN03 = "VEGATN03";
        public const string VEGATN04 = "VEGATN04";
        public const string JJMSIARE = "JJMSIARE";


        /// <summary>
        /// Starts empty so that a zero length means the reflection lookup has not run yet. With 26
        /// constants declared, the array is never empty again once filled.
        /// </summary>
        static string[] areaPatterns = new string[0];
        public static IEnumerable<string> Names
        {
            get
            {
                if (areaPatterns.Length == 0)
                {
                    // Public static fields that are literal and not init-only are exactly the
                    // const fields, so a static readonly field would be skipped. Field names are
                    // returned, and they match the values only because each constant is declared
                    // with its own name.
                    areaPatterns = typeof(S52Pattern).GetFields(BindingFlags.Static | BindingFlags.Public)
                        .Where(f => f.IsLiteral && !f.IsInitOnly).Select(f => f.Name).ToArray();
                }
                return areaPatterns;
            }
        }


    }
}
