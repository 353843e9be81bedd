/*
 * Converts attribute values between their compact stored text and readable descriptions, using one
 * private lookup table per coded attribute that maps decimal code strings to descriptions.
 * EncodeAttribute turns a typed value (collection, date, enum or other object) into the stored
 * string. FormatAttributeString turns such a string into display text and calls GetEnumString to
 * translate each code for array-typed attributes. Both converters branch on the Type returned by
 * attribute.MetaType(), so that mapping decides how a value is written and shown. The static
 * constructor gathers the tables into attributeDicts once, and the shown code only reads them
 * afterwards, so lookups share that one set of dictionaries.
 */
using Quamero.Data.IHO;
using Quamero.Data.IHO.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Quamero.Data.IHO.Data
{
    /// <summary>
    /// Holds no instance state: every member is static, and all shared data lives in the lookup
    /// tables, which are built once when the type is first touched.
    /// </summary>
    public static class IHOStrings
    {
        /// <summary>
        /// Eight-digit pattern with no separators (four-digit year, zero-padded month, zero-padded
        /// day), used by EncodeAttribute for DATEND, DATSTA, RECDAT and SORDAT. MM is the month;
        /// lower-case mm would be minutes.
        /// </summary>
        public const string DateFormat = "yyyyMMdd";
        /// <summary>
        /// Fourteen-digit pattern used for TIMEND and TIMSTA: the eight date digits followed by
        /// hours on a 24-hour clock, minutes and seconds, so 2:30:05 in the afternoon ends the
        /// string with 143005.
        /// </summary>
        public const string TimeFormat = "yyyyMMddHHmmss";

        /// <summary>
        /// Turns a stored attribute string into display text, choosing the treatment from
        /// attribute.MetaType(): strings pass through, parseable dates are reformatted, and
        /// everything else is split on commas, with array-typed values further split on slashes and
        /// each code translated. Null input returns null. Empty input comes back empty on every
        /// path, because the split below yields no pieces and joining nothing gives an empty
        /// string.
        /// </summary>
        public static string FormatAttributeString(IHOAttribute attribute, string rawValue)
        {
            // Returning before MetaType is called keeps a missing value out of all the parsing
            // below.
            if (rawValue == null)
                return null;

            // The attribute's declared value type drives every branch below; it is read once and
            // reused for each piece.
            Type metaType = attribute.MetaType();

            // Free text is shown exactly as stored, so commas and slashes inside it are not
            // treated as separators.
            if (metaType == typeof(string))
                return rawValue;

            // Date-typed values are reformatted only when they parse; text that does not parse is
            // returned unchanged rather than dropped.
            if (metaType == typeof(DateTime))
            {
                // TryParse guards Convert.ToDateTime, which would throw FormatException on
                // unparseable text; both use the current culture, so they agree on what parses.
                // MMM in the output pattern is that culture's abbreviated month name, so the
                // result is a two-digit day, the month abbreviation and a four-digit year
                // separated by hyphens.
                if (DateTime.TryParse(rawValue, out _))
                    return Convert.ToDateTime(rawValue).ToString("dd-MMM-yyyy");
                else
                    return rawValue;
            }

            // Commas separate multiple values and empty entries are dropped, so "1,,3" gives two
            // pieces and ",," gives none. Spaces beside a comma stay inside the pieces, so "1, 3"
            // yields " 3", which later fails an exact-key lookup.
            var splits = rawValue.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // One output slot per piece, filled by index so the joined result keeps the input
            // order.
            string[] newAttrArray = new string[splits.Length];

            try
            {
                for(int i = 0; i < splits.Length; i++)
                {
                    var s = splits[i];

                    // Only array-typed attributes have their codes translated; for any other type
                    // the piece is copied as is, so numbers keep their original spelling,
                    // including leading zeros.
                    if (metaType.IsArray)
                    {
                        // Within one comma-separated piece a slash joins several codes. Empty
                        // entries are kept here, so "1//3" yields an empty middle code that
                        // matches no key.
                        string[] mantas = s.Split(new char[] { '/' });
                        List<string> mantaStrings = new List<string>();

                        // Each code is translated on its own, in input order, so "3/1" and "1/3"
                        // read differently.
                        foreach (var manta in mantas)
                        {
                            // GetEnumString returns an empty string instead of throwing for an
                            // unknown code or for an attribute that has no table, which is what
                            // the check below relies on.
                            string str = GetEnumString(attribute, manta);

                            // An unmatched code stays visible with the marker appended directly,
                            // with no space between, so an unknown code 8 becomes "8(unknown
                            // value)" and an empty code becomes just "(unknown value)".
                            if (str == "")
                                str = manta + "(unknown value)";

                            mantaStrings.Add(str);
                        }

                        // With a table that maps 1 to "white" and 3 to "red", the piece "1/3"
                        // becomes "white over red"; a piece holding one code gives that
                        // description with no separator.
                        newAttrArray[i] = string.Join(" over ", mantaStrings);

                        // The slot for this piece is already filled, so the else branch must not
                        // overwrite it with the raw piece.
                        continue;
                    }
                    else
                        newAttrArray[i] = s;
                }
            }
            catch (FormatException)
            {
                // Any FormatException raised while converting the pieces discards the whole
                // result, so callers get null rather than partly converted text.
                return null;
            }

            // Pieces are joined with single spaces, so for an array-typed value "1/3,4" the text
            // is "white over red" followed by a space and the description of code 4. Descriptions
            // that contain spaces themselves have no further separator around them.
            return String.Join(" ", newAttrArray);
        }

        /// <summary>
        /// Returns the equivalent string description for an enum.
        /// Returns an empty string if one does not exist.
        /// </summary>
        public static string GetEnumString(IHOAttribute attribute, object enumValue)
        {
            // Every failure ends in an empty string: the catch covers an attribute with no entry
            // in attributeDicts, where the indexer throws KeyNotFoundException, and a null
            // enumValue, where ToString throws.
            try
            {
                // The indexer is used rather than TryGetValue, so an attribute without a table
                // throws here and falls to the catch below.
                var dict = attributeDicts[attribute];
                string str;
                // Keys are compared as text. A boxed int 3 gives "3" and can match, while an enum
                // member gives its name, which matches only if the table has that name as a key;
                // the tables here are keyed by digits.
                string key = enumValue.ToString();
                // A description comes back only when both the key and its lower-case form are
                // present, and the value kept is the one found under the lower-case form. For
                // digit keys such as "3" the two forms are the same string, so the second lookup
                // finds the same description as the first.
                if (!dict.TryGetValue(key, out str) || !dict.TryGetValue(key.ToLower(), out str))
                    str = string.Empty;

                return str;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds the stored string for a typed attribute value, the direction opposite to
        /// FormatAttributeString: null becomes an empty string, collections become comma-separated
        /// lists, listed date attributes get fixed digit patterns, enum values become their
        /// integers and anything else uses ToString.
        /// </summary>
        public static string EncodeAttribute(IHOAttribute attribute, object attributeValue)
        {
            // An empty string, not null, is returned, so a null item inside a collection leaves an
            // empty entry: items 1, null and 3 of a plain numeric attribute encode as "1,,3", and
            // FormatAttributeString drops that empty entry when splitting.
            if (attributeValue == null)
                return string.Empty;

            // Strings are excluded because string implements IEnumerable; without this check a
            // text value would be encoded one character at a time and joined with commas.
            if (attributeValue is IEnumerable && !(attributeValue is string))
            {
                var list = new List<string>();
                // Each item goes through the whole method again with the same attribute, so nested
                // collections flatten into one comma list and every item gets the same date and
                // enum handling.
                foreach (var item in (IEnumerable)attributeValue)
                    list.Add(EncodeAttribute(attribute, item));
                // The comma matches the separator FormatAttributeString splits on. An empty
                // collection encodes as an empty string.
                return String.Join(",", list);
            }

            Type metaType = attribute.MetaType();

            // Only the date attributes listed in the switch get a fixed pattern; any other
            // DateTime-typed attribute falls through every later check and reaches the final
            // ToString call, whose format follows the current culture.
            if(metaType == typeof(DateTime))
            {
                // Unboxing cast: for a DateTime-typed attribute, a value held in any other form,
                // such as a date already written as a string, throws InvalidCastException here.
                DateTime dt = (DateTime)attributeValue;
                switch (attribute)
                {
                    case IHOAttribute.DATEND:
                    case IHOAttribute.DATSTA:
                    case IHOAttribute.RECDAT:
                    case IHOAttribute.SORDAT:
                        // Eight digits, year first and zero-padded, so two of these strings sort
                        // in the same order as the dates they hold.
                        return dt.ToString(DateFormat);
                    case IHOAttribute.TIMEND:
                    case IHOAttribute.TIMSTA:
                        // Fourteen digits: the eight date digits followed by hours 00 to 23,
                        // minutes and seconds.
                        return dt.ToString(TimeFormat);
                    case IHOAttribute.loctim:
                        // Keeps only hours and minutes on a 24-hour clock and drops the date, so
                        // 2:30 in the afternoon becomes "1430".
                        return dt.ToString("HHmm");
                    case IHOAttribute.PEREND:
                    case IHOAttribute.PERSTA:
                    case IHOAttribute.SUREND:
                    case IHOAttribute.SURSTA:
                        // These four attributes have no encoding for a DateTime value; passing one
                        // throws NotSupportedException instead of returning a string.
                        throw new NotSupportedException();
                }
            }

            // Any boxed enum is written as its integer value, so a member whose value is 3 encodes
            // as "3". The test is only that the value is an Enum, not that its type matches
            // metaType. Convert.ToInt32 throws OverflowException for a long-based member outside
            // the int range.
            if (metaType.IsEnum && attributeValue is Enum)
                return Convert.ToInt32(attributeValue).ToString();
            // Handles enum-typed attributes given as numbers or numeric text. int.TryParse accepts
            // surrounding whitespace and leading zeros, so " 07" encodes as "7". Enum.ToObject
            // does not check that the number names a defined member, so undefined codes pass
            // through unchanged; the (int) cast unboxes, which succeeds when the enum's underlying
            // type is int.
            if (metaType.IsEnum && int.TryParse(attributeValue.ToString(), out int enumValue))
                return ((int)Enum.ToObject(metaType, enumValue)).ToString();

            // Everything else, including plain numbers and free text, uses its own ToString; for
            // numbers this follows the current culture, so a double 1.5 can come out as "1,5".
            return attributeValue.ToString();
        }

        /// <summary>
        /// Each table maps a code, written as decimal digits with no leading zero, to its
        /// description, and GetEnumString matches keys exactly, so "01" or " 1" finds nothing. This
        /// table covers codes 1 to 3.
        /// </summary>
        private static Dictionary<string, string> _JUSTHValues = new Dictionary<string, string>
    {
        { "1", "centre justified" },
        { "2", "right justified" },
        { "3", "left justified" }
    };
        /// <summary>
        /// Same three codes as _JUSTHValues but different meanings (code 2 is centre here, code 1
        /// there), so a value has to be looked up in its own attribute's table.
        /// </summary>
        private static Dictionary<string, string> _JUSTVValues = new Dictionary<string, string>
    {
        { "1", "bottom justified" },
        { "2", "centre justified" },
        { "3", "top justified" }
    };
        /// <summary>
        /// Only codes 1 and 2; any other number gives an empty lookup and, in formatted output, the
        /// "(unknown value)" marker.
        /// </summary>
        private static Dictionary<string, string> _SPACEValues = new Dictionary<string, string>
    {
        { "1", "expanded/condensed" },
        { "2", "standard" }
    };
        /// <summary>
        /// Codes 1 to 3 run from darkest to lightest, so a larger code means a lighter tint.
        /// </summary>
        private static Dictionary<string, string> _TINTSValues = new Dictionary<string, string>
    {
        { "1", "darkest blue" },
        { "2", "medium blue" },
        { "3", "lightest blue" }
    };
        /// <summary>
        /// Code 1's description contains commas. It is returned whole, because
        /// FormatAttributeString splits the raw value on commas before lookup and never re-splits
        /// descriptions.
        /// </summary>
        private static Dictionary<string, string> BCNSHPValues = new Dictionary<string, string>
    {
        { "1", "stake, pole, perch, post" },
        { "2", "withy" },
        { "3", "beacon tower" },
        { "4", "lattice beacon" },
        { "5", "pile beacon" },
        { "6", "cairn" },
        { "7", "buoyant beacon" }
    };
        /// <summary>
        /// Codes 1 to 8; alternative names in parentheses are part of the returned text and appear
        /// verbatim in formatted output.
        /// </summary>
        private static Dictionary<string, string> BOYSHPValues = new Dictionary<string, string>
    {
        { "1", "conical (nun, ogival)" },
        { "2", "can (cylindrical)" },
        { "3", "spherical" },
        { "4", "pillar" },
        { "5", "spar (spindle)" },
        { "6", "barrel (tun)" },
        { "7", "super-buoy" },
        { "8", "ice buoy" }
    };
        /// <summary>
        /// Codes 1 to 9. Code 1 is a real entry meaning no specific shape, distinct from a missing
        /// code, which yields an empty string.
        /// </summary>
        private static Dictionary<string, string> BUISHPValues = new Dictionary<string, string>
    {
        { "1", "no specific shape" },
        { "2", "tower" },
        { "3", "spire" },
        { "4", "cupola (dome)" },
        { "5", "high-rise building" },
        { "6", "pyramid" },
        { "7", "cylindrical" },
        { "8", "spherical" },
        { "9", "cubic" }
    };
        /// <summary>
        /// Codes 1 to 10. Keys are whole strings, so "10" is its own key and is never confused with
        /// "1" despite the shared leading digit.
        /// </summary>
        private static Dictionary<string, string> CATACHValues = new Dictionary<string, string>
    {
        { "1", "unrestricted anchorage" },
        { "2", "deep water anchorage" },
        { "3", "tanker anchorage" },
        { "4", "explosives anchorage" },
        { "5", "quarantine anchorage" },
        { "6", "sea-plane anchorage" },
        { "7", "small craft anchorage" },
        { "8", "small craft mooring area" },
        { "9", "anchorage for periods up to 24 hours" },
        { "10", "anchorage for a limited period of time" }
    };
        /// <summary>
        /// Codes 1 to 8; code 9 and above, as well as 0, find no entry.
        /// </summary>
        private static Dictionary<string, string> CATAIRValues = new Dictionary<string, string>
    {
        { "1", "military aeroplane airport" },
        { "2", "civil aeroplane airport" },
        { "3", "military heliport" },
        { "4", "civil heliport" },
        { "5", "glider airfield" },
        { "6", "small planes airfield" },
        { "7", "helicopter platform" },
        { "8", "emergency airfield" }
    };
        /// <summary>
        /// Twelve codes, 1 to 12; two-digit codes match only when written without padding, as "11",
        /// not "011".
        /// </summary>
        private static Dictionary<string, string> CATBRGValues = new Dictionary<string, string>
    {
        { "1", "fixed bridge" },
        { "2", "opening bridge" },
        { "3", "swing bridge" },
        { "4", "lifting bridge" },
        { "5", "bascule bridge" },
        { "6", "pontoon bridge" },
        { "7", "draw bridge" },
        { "8", "transporter bridge" },
        { "9", "footbridge" },
        { "10", "viaduct" },
        { "11", "aqueduct" },
        { "12", "suspension bridge" }
    };
        /// <summary>
        /// Codes 1 to 6, with no entry for 0, so a zero value formats as "0(unknown value)" for an
        /// array-typed attribute.
        /// </summary>
        private static Dictionary<string, string> CATBUAValues = new Dictionary<string, string>
    {
        { "1", "urban area" },
        { "2", "settlement" },
        { "3", "village" },
        { "4", "town" },
        { "5", "city" },
        { "6", "holiday village" }
    };
        /// <summary>
        /// Four codes, 1 to 4, one per compass direction in north, east, south, west order.
        /// </summary>
        private static Dictionary<string, string> CATCAMValues = new Dictionary<string, string>
    {
        { "1", "north cardinal mark" },
        { "2", "east cardinal mark" },
        { "3", "south cardinal mark" },
        { "4", "west cardinal mark" }
    };
        /// <summary>
        /// Three codes, 1 to 3.
        /// </summary>
        private static Dictionary<string, string> CATCANValues = new Dictionary<string, string>
    {
        { "1", "transportation" },
        { "2", "drainage" },
        { "3", "irrigation" }
    };
        /// <summary>
        /// Codes 1 to 6. Code 2's description holds a slash; it is returned as text and is not read
        /// as the slash separator, which FormatAttributeString applies only to raw values.
        /// </summary>
        private static Dictionary<string, string> CATCBLValues = new Dictionary<string, string>
    {
        { "1", "power line" },
        { "2", "telephone/telegraph" },
        { "3", "transmission line" },
        { "4", "telephone" },
        { "5", "telegraph" },
        { "6", "mooring cable/chain" }
    };
        /// <summary>
        /// A single entry, code 1; every other code looks up as empty.
        /// </summary>
        private static Dictionary<string, string> CATCHPValues = new Dictionary<string, string>
    {
        { "1", "custom" }
    };
        /// <summary>
        /// Codes 1 to 11; the text in parentheses for code 6 is part of the description.
        /// </summary>
        private static Dictionary<string, string> CATCOAValues = new Dictionary<string, string>
    {
        { "1", "steep coast" },
        { "2", "flat coast" },
        { "3", "sandy shore" },
        { "4", "stony shore" },
        { "5", "shingly shore" },
        { "6", "glacier (seaward end)" },
        { "7", "mangrove" },
        { "8", "marshy shore" },
        { "9", "coral reef" },
        { "10", "ice coast" },
        { "11", "shelly shore" }
    };
        /// <summary>
        /// Two codes, 1 and 2.
        /// </summary>
        private static Dictionary<string, string> CATCONValues = new Dictionary<string, string>
    {
        { "1", "aerial cableway (telepheric)" },
        { "2", "belt conveyor" }
    };
        /// <summary>
        /// Codes 1 and 2 mean opposite things, so a missing entry (empty string) must not be read
        /// as either of them.
        /// </summary>
        private static Dictionary<string, string> CATCOVValues = new Dictionary<string, string>
    {
        { "1", "coverage available" },
        { "2", "no coverage available" }
    };
        /// <summary>
        /// Codes 1 to 5; code 1 is the general entry with no particular construction.
        /// </summary>
        private static Dictionary<string, string> CATCRNValues = new Dictionary<string, string>
    {
        { "1", "crane without specific construction" },
        { "2", "container crane/gantry" },
        { "3", "sheerlegs" },
        { "4", "travelling crane" },
        { "5", "A-frame" }
    };
        /// <summary>
        /// Codes 1 to 7. Codes 6 and 7 contain commas inside the description, returned as one
        /// string.
        /// </summary>
        private static Dictionary<string, string> CATCTRValues = new Dictionary<string, string>
    {
        { "1", "triangulation point" },
        { "2", "observation spot" },
        { "3", "fixed point" },
        { "4", "bench-mark" },
        { "5", "boundary mark" },
        { "6", "horizontal control, main station" },
        { "7", "horizontal control, secondary station" }
    };
        /// <summary>
        /// Three codes, 1 to 3.
        /// </summary>
        private static Dictionary<string, string> CATDAMValues = new Dictionary<string, string>
    {
        { "1", "weir" },
        { "2", "dam" },
        { "3", "flood barrage" }
    };
        /// <summary>
        /// Codes 1 to 4; code 1 is the only entry for a mark that is not physically present.
        /// </summary>
        private static Dictionary<string, string> CATDISValues = new Dictionary<string, string>
    {
        { "1", "distance mark not physically installed" },
        { "2", "visible mark, pole" },
        { "3", "visible mark, board" },
        { "4", "visible mark, unknown shape" }
    };
        /// <summary>
        /// Two codes, 1 and 2.
        /// </summary>
        private static Dictionary<string, string> CATDOCValues = new Dictionary<string, string>
    {
        { "1", "tidal" },
        { "2", "non-tidal (wet dock)" }
    };
        /// <summary>
        /// Codes 1 to 6; code 5 is the only entry without the shared suffix of the others.
        /// </summary>
        private static Dictionary<string, string> CATDPGValues = new Dictionary<string, string>
    {
        { "1", "general dumping ground" },
        { "2", "chemical waste dumping ground" },
        { "3", "nuclear waste dumping ground" },
        { "4", "explosives dumping ground" },
        { "5", "spoil ground" },
        { "6", "vessel dumping ground" }
    };
        /// <summary>
        /// Codes 1 to 4.
        /// </summary>
        private static Dictionary<string, string> CATFIFValues = new Dictionary<string, string>
    {
        { "1", "fishing stake" },
        { "2", "fish trap" },
        { "3", "fish weir" },
        { "4", "tunny net" }
    };
        /// <summary>
        /// Codes 1 to 4.
        /// </summary>
        private static Dictionary<string, string> CATFNCValues = new Dictionary<string, string>
    {
        { "1", "fence" },
        { "2", "muir" },
        { "3", "hedge" },
        { "4", "wall" }
    };
        /// <summary>
        /// Codes 1 to 10.
        /// </summary>
        private static Dictionary<string, string> CATFOGValues = new Dictionary<string, string>
    {
        { "1", "explosive" },
        { "2", "diaphone" },
        { "3", "siren" },
        { "4", "nautophone" },
        { "5", "reed" },
        { "6", "tyfon" },
        { "7", "bell" },
        { "8", "whistle" },
        { "9", "gong" },
        { "10", "horn" }
    };
        /// <summary>
        /// Codes 1 to 6; descriptions keep their capital letters, since lookups change only the
        /// key's case, never the description's.
        /// </summary>
        private static Dictionary<string, string> CATFORValues = new Dictionary<string, string>
    {
        { "1", "castle" },
        { "2", "fort" },
        { "3", "battery" },
        { "4", "blockhouse" },
        { "5", "Martello tower" },
        { "6", "redoubt" }
    };
        /// <summary>
        /// Three codes, 1 to 3.
        /// </summary>
        private static Dictionary<string, string> CATFRYValues = new Dictionary<string, string>
    {
        { "1", "free-moving ferry" },
        { "2", "cable ferry" },
        { "3", "ice ferry" }
    };
        /// <summary>
        /// Codes 1 to 6; code 1 is the general entry.
        /// </summary>
        private static Dictionary<string, string> CATGATValues = new Dictionary<string, string>
    {
        { "1", "gate in general" },
        { "2", "flood barrage gate" },
        { "3", "caisson" },
        { "4", "lock gate" },
        { "5", "dyke gate" },
        { "6", "sluice" }
    };
        /// <summary>
        /// Thirteen codes, 1 to 13; the hyphen and slash in codes 1 and 5 are plain text in the
        /// description.
        /// </summary>
        private static Dictionary<string, string> CATHAFValues = new Dictionary<string, string>
    {
        { "1", "RoRo-terminal" },
        { "2", "timber yard" },
        { "3", "ferry terminal" },
        { "4", "fishing harbour" },
        { "5", "yacht harbour/marina" },
        { "6", "naval base" },
        { "7", "tanker terminal" },
        { "8", "passenger terminal" },
        { "9", "shipyard" },
        { "10", "container terminal" },
        { "11", "bulk terminal" },
        { "12", "syncrolift" },
        { "13", "straddler carrier" }
    };
        /// <summary>
        /// Codes 1 to 5.
        /// </summary>
        private static Dictionary<string, string> CATHLKValues = new Dictionary<string, string>
    {
        { "1", "floating restaurant" },
        { "2", "historic ship" },
        { "3", "museum" },
        { "4", "accommodation" },
        { "5", "floating breakwater" }
    };
        /// <summary>
        /// Codes 1 to 8.
        /// </summary>
        private static Dictionary<string, string> CATICEValues = new Dictionary<string, string>
    {
        { "1", "fast ice" },
        { "2", "sea ice" },
        { "3", "growler area" },
        { "4", "pancake ice" },
        { "5", "glacier" },
        { "6", "ice peak" },
        { "7", "pack ice" },
        { "8", "polar ice" }
    };
        /// <summary>
        /// Two codes; the abbreviations in parentheses are returned as part of each description.
        /// </summary>
        private static Dictionary<string, string> CATINBValues = new Dictionary<string, string>
    {
        { "1", "catenary anchor leg mooring (CALM)" },
        { "2", "single buoy mooring (SBM or SPM)" }
    };
        /// <summary>
        /// Codes 1 to 4; codes 3 and 4 name opposite preferred sides, so a swapped code silently
        /// shows the other meaning.
        /// </summary>
        private static Dictionary<string, string> CATLAMValues = new Dictionary<string, string>
    {
        { "1", "port-hand lateral mark" },
        { "2", "starboard-hand lateral mark" },
        { "3", "preferred channel to starboard lateral mark" },
        { "4", "preferred channel to port lateral mark" }
    };
        /// <summary>
        /// Twenty codes, 1 to 20; several carry slashes inside the description, which are text, not
        /// code separators.
        /// </summary>
        private static Dictionary<string, string> CATLITValues = new Dictionary<string, string>
    {
        { "1", "directional function" },
        { "2", "rear/upper light" },
        { "3", "front/lower light" },
        { "4", "leading light" },
        { "5", "aero light" },
        { "6", "air obstruction light" },
        { "7", "fog detector light" },
        { "8", "flood light" },
        { "9", "strip light" },
        { "10", "subsidiary light" },
        { "11", "spotlight" },
        { "12", "front" },
        { "13", "rear" },
        { "14", "lower" },
        { "15", "upper" },
        { "16", "moiré effect" },
        { "17", "emergency" },
        { "18", "bearing light" },
        { "19", "horizontally disposed" },
        { "20", "vertically disposed" }
    };
        /// <summary>
        /// Twenty-two codes, 1 to 22; code 1 has the same description as code 6 of BCNSHPValues,
        /// but each attribute reads only its own table.
        /// </summary>
        private static Dictionary<string, string> CATLMKValues = new Dictionary<string, string>
    {
        { "1", "cairn" },
        { "2", "cemetery" },
        { "3", "chimney" },
        { "4", "dish aerial" },
        { "5", "flagstaff (flagpole)" },
        { "6", "flare stack" },
        { "7", "mast" },
        { "8", "windsock" },
        { "9", "monument" },
        { "10", "column (pillar)" },
        { "11", "memorial plaque" },
        { "12", "obelisk" },
        { "13", "statue" },
        { "14", "cross" },
        { "15", "dome" },
        { "16", "radar scanner" },
        { "17", "tower" },
        { "18", "windmill" },
        { "19", "windmotor" },
        { "20", "spire/minaret" },
        { "21", "large rock or boulder on land" },
        { "22", "rock pinnacle" }
    };
        /// <summary>
        /// Twenty codes, 1 to 20.
        /// </summary>
        private static Dictionary<string, string> CATLNDValues = new Dictionary<string, string>
    {
        { "1", "fen" },
        { "2", "marsh" },
        { "3", "moor/bog" },
        { "4", "heathland" },
        { "5", "mountain range" },
        { "6", "lowlands" },
        { "7", "canyon lands" },
        { "8", "paddy field" },
        { "9", "agricultural land" },
        { "10", "savanna/grassland" },
        { "11", "parkland" },
        { "12", "swamp" },
        { "13", "landslide" },
        { "14", "lava flow" },
        { "15", "salt pan" },
        { "16", "moraine" },
        { "17", "crater" },
        { "18", "cave" },
        { "19", "rock column or pinnacle" },
        { "20", "cay" }
    };
        /// <summary>
        /// Codes 1 to 5.
        /// </summary>
        private static Dictionary<string, string> CATMFAValues = new Dictionary<string, string>
    {
        { "1", "crustaceans" },
        { "2", "oysters/mussels" },
        { "3", "fish" },
        { "4", "seaweed" },
        { "5", "pearl culture farm" }
    };
        /// <summary>
        /// Codes 1 to 7.
        /// </summary>
        private static Dictionary<string, string> CATMORValues = new Dictionary<string, string>
    {
        { "1", "dolphin" },
        { "2", "deviation dolphin" },
        { "3", "bollard" },
        { "4", "tie-up wall" },
        { "5", "post or pile" },
        { "6", "chain/wire/cable" },
        { "7", "mooring buoy" }
    };
        /// <summary>
        /// Codes 1 to 6; code 1 is the general entry.
        /// </summary>
        private static Dictionary<string, string> CATMPAValues = new Dictionary<string, string>
    {
        { "1", "practice area in general" },
        { "2", "torpedo exercise area" },
        { "3", "submarine exercise area" },
        { "4", "firing danger area" },
        { "5", "mine-laying practice area" },
        { "6", "small arms firing range" }
    };
        /// <summary>
        /// Three codes, 1 to 3.
        /// </summary>
        private static Dictionary<string, string> CATNAVValues = new Dictionary<string, string>
    {
        { "1", "clearing line" },
        { "2", "transit line" },
        { "3", "leading line bearing a recommended track" }
    };
        /// <summary>
        /// Ten codes, 1 to 10.
        /// </summary>
        private static Dictionary<string, string> CATOBSValues = new Dictionary<string, string>
    {
        { "1", "snag/stump" },
        { "2", "wellhead" },
        { "3", "diffuser" },
        { "4", "crib" },
        { "5", "fish haven" },
        { "6", "foul area" },
        { "7", "foul ground" },
        { "8", "ice boom" },
        { "9", "ground tackle" },
        { "10", "boom" }
    };
        /// <summary>
        /// Ten codes, 1 to 10; code 8's description has a run of spaces inside it, which formatted
        /// output reproduces because no whitespace is trimmed or collapsed.
        /// </summary>
        private static Dictionary<string, string> CATOFPValues = new Dictionary<string, string>
    {
        { "1", "oil derrick/rig" },
        { "2", "production platform" },
        { "3", "observation/research platform" },
        { "4", "articulated loading platform (ALP)" },
        { "5", "single anchor leg mooring (SALM)" },
        { "6", "mooring tower" },
        { "7", "artificial island" },
        { "8", "floating production, storage and off-loading vessel    (FPSO)" },
        { "9", "accommodation platform" },
        { "10", "navigation, communication and control buoy (NCCB)" }
    };
        /// <summary>
        /// Two codes, 1 and 2.
        /// </summary>
        private static Dictionary<string, string> CATOLBValues = new Dictionary<string, string>
    {
        { "1", "oil retention (high pressure pipe)" },
        { "2", "floating oil barrier" }
    };
        /// <summary>
        /// Three codes, 1 to 3.
        /// </summary>
        private static Dictionary<string, string> CATPILValues = new Dictionary<string, string>
    {
        { "1", "boarding by pilot-cruising vessel" },
        { "2", "boarding by helicopter" },
        { "3", "pilot comes out from shore" }
    };
        /// <summary>
        /// Codes 1 to 6; code 1 is the general entry.
        /// </summary>
        private static Dictionary<string, string> CATPIPValues = new Dictionary<string, string>
    {
        { "1", "pipeline in general" },
        { "2", "outfall pipe" },
        { "3", "intake pipe" },
        { "4", "sewer" },
        { "5", "bubbler system" },
        { "6", "supply pipe" }
    };
        /// <summary>
        /// Codes 1 to 4.
        /// </summary>
        private static Dictionary<string, string> CATPLEValues = new Dictionary<string, string>
    {
        { "1", "stake" },
        { "2", "snag" },
        { "3", "post" },
        { "4", "tripodal" }
    };
        /// <summary>
        /// Ten codes, 1 to 10; code 6 shares its description with code 2 of CATHAFValues in a
        /// different table.
        /// </summary>
        private static Dictionary<string, string> CATPRAValues = new Dictionary<string, string>
    {
        { "1", "quarry" },
        { "2", "mine" },
        { "3", "stockpile" },
        { "4", "power station area" },
        { "5", "refinery area" },
        { "6", "timber yard" },
        { "7", "factory area" },
        { "8", "tank farm" },
        { "9", "wind farm" },
        { "10", "slag heaps/spoil heap" }
    };
        /// <summary>
        /// Codes 1 to 5.
        /// </summary>
        private static Dictionary<string, string> CATPYLValues = new Dictionary<string, string>
    {
        { "1", "power transmission pylon/pole" },
        { "2", "telephone/telegraph pylon/pole" },
        { "3", "aerial cableway/sky pylon" },
        { "4", "bridge pylon/tower" },
        { "5", "bridge pier" }
    };
        /// <summary>
        /// Codes 1 to 6; codes 1 to 5 step through the letters A to E and code 6 stands outside
        /// that scale.
        /// </summary>
        private static Dictionary<string, string> CATQUAValues = new Dictionary<string, string>
    {
        { "1", "data quality A" },
        { "2", "data quality B" },
        { "3", "data quality C" },
        { "4", "data quality D" },
        { "5", "data quality E" },
        { "6", "quality not evaluated" }
    };
        /// <summary>
        /// Two codes, 1 and 2.
        /// </summary>
        private static Dictionary<string, string> CATRASValues = new Dictionary<string, string>
    {
        { "1", "radar surveillance station" },
        { "2", "coast radar station" }
    };
        /// <summary>
        /// Twenty-eight codes, 1 to 28; the last three descriptions carry extra trailing text after
        /// a run of spaces, and GetEnumString returns that text in full.
        /// </summary>
        private static Dictionary<string, string> CATREAValues = new Dictionary<string, string>
    {
        { "1", "offshore safety zone" },
        { "2", "anchoring prohibition area" },
        { "3", "fishing prohibition area" },
        { "4", "nature reserve" },
        { "5", "bird sanctuary" },
        { "6", "game reserve" },
        { "7", "seal sanctuary" },
        { "8", "degaussing range" },
        { "9", "military area" },
        { "10", "historic wreck area" },
        { "11", "inshore traffic zone" },
        { "12", "navigational aid safety zone" },
        { "13", "danger of stranding area" },
        { "14", "minefield" },
        { "15", "diving prohibition area" },
        { "16", "area to be avoided" },
        { "17", "Prohibited area" },
        { "18", "swimming area" },
        { "19", "waiting area" },
        { "20", "research area" },
        { "21", "dredging area" },
        { "22", "fish sanctuary" },
        { "23", "ecological reserve" },
        { "24", "no wake area" },
        { "25", "swinging area" },
        { "26", "water skiing area    NEW in S-57 Edition 3.1" },
        { "27", "Environmentally Sensitive Sea Area (ESSA)    NEW in S-57 Edition 3.1.1" },
        { "28", "Particularly Sensitive Sea Area (PSSA)    NEW in S-57 Edition 3.1.1" }
    };
        /// <summary>
        /// Codes 1 to 7.
        /// </summary>
        private static Dictionary<string, string> CATRODValues = new Dictionary<string, string>
    {
        { "1", "motorway" },
        { "2", "major road" },
        { "3", "minor road" },
        { "4", "track/path" },
        { "5", "major street" },
        { "6", "minor street" },
        { "7", "crossing" }
    };
        /// <summary>
        /// Fourteen codes, 1 to 14; code 1's description contains a run of spaces that is returned
        /// unchanged.
        /// </summary>
        private static Dictionary<string, string> CATROSValues = new Dictionary<string, string>
    {
        { "1", "circular (non-directional) marine or aero-marine    radiobeacon" },
        { "2", "directional radiobeacon" },
        { "3", "rotating-pattern radiobeacon" },
        { "4", "Consol beacon" },
        { "5", "radio direction-finding station" },
        { "6", "coast radio station providing QTG service" },
        { "7", "aeronautical radiobeacon" },
        { "8", "Decca" },
        { "9", "Loran C" },
        { "10", "Differential GPS" },
        { "11", "Toran" },
        { "12", "Omega" },
        { "13", "Syledis" },
        { "14", "Chaika (Chayka)" }
    };
        /// <summary>
        /// Codes 1 to 8.
        /// </summary>
        private static Dictionary<string, string> CATRSCValues = new Dictionary<string, string>
    {
        { "1", "rescue station with lifeboat" },
        { "2", "rescue station with rocket" },
        { "3", "rescue station with lifeboat and rocket" },
        { "4", "refuge for shipwrecked mariners" },
        { "5", "refuge for intertidal area walkers" },
        { "6", "lifeboat lying at a mooring" },
        { "7", "aid radio station" },
        { "8", "first aid equipment" }
    };
        /// <summary>
        /// Three codes, 1 to 3; code 1 contains a run of spaces inside its description.
        /// </summary>
        private static Dictionary<string, string> CATRTBValues = new Dictionary<string, string>
    {
        { "1", "ramark, radar beacon transmitting    continuously" },
        { "2", "racon, radar transponder beacon" },
        { "3", "leading racon/radar transponder beacon" }
    };
        /// <summary>
        /// Two codes, 1 and 2.
        /// </summary>
        private static Dictionary<string, string> CATRUNValues = new Dictionary<string, string>
    {
        { "1", "aeroplane runway" },
        { "2", "helicopter landing pad" }
    };
        /// <summary>
        /// Thirty-three codes, 1 to 33, with no gaps, so any whole number in that range finds an
        /// entry.
        /// </summary>
        private static Dictionary<string, string> CATSCFValues = new Dictionary<string, string>
    {
        { "1", "visitors berth" },
        { "2", "nautical club" },
        { "3", "boat hoist" },
        { "4", "sailmaker" },
        { "5", "boatyard" },
        { "6", "public inn" },
        { "7", "restaurant" },
        { "8", "chandler" },
        { "9", "provisions" },
        { "10", "doctor" },
        { "11", "pharmacy" },
        { "12", "water tap" },
        { "13", "fuel station" },
        { "14", "electricity" },
        { "15", "bottle gas" },
        { "16", "showers" },
        { "17", "launderette" },
        { "18", "public toilets" },
        { "19", "post box" },
        { "20", "public telephone" },
        { "21", "refuse bin" },
        { "22", "car park" },
        { "23", "parking for boats and trailers" },
        { "24", "caravan site" },
        { "25", "camping site" },
        { "26", "sewerage pump-out station" },
        { "27", "emergency telephone" },
        { "28", "landing/launching place for boats" },
        { "29", "visitors mooring" },
        { "30", "scrubbing berth" },
        { "31", "picnic area" },
        { "32", "mechanics workshop" },
        { "33", "guard and/ or security service" }
    };
        /// <summary>
        /// The largest table here, with fifty-four codes, 1 to 54, and no gaps.
        /// </summary>
        private static Dictionary<string, string> CATSEAValues = new Dictionary<string, string>
    {
        { "1", "sea area in general" },
        { "2", "gat" },
        { "3", "bank" },
        { "4", "deep" },
        { "5", "bay" },
        { "6", "trench" },
        { "7", "basin" },
        { "8", "mud flats" },
        { "9", "reef" },
        { "10", "ledge" },
        { "11", "canyon" },
        { "12", "narrows" },
        { "13", "shoal" },
        { "14", "knoll" },
        { "15", "ridge" },
        { "16", "seamount" },
        { "17", "pinnacle" },
        { "18", "abyssal plain" },
        { "19", "plateau" },
        { "20", "spur" },
        { "21", "shelf" },
        { "22", "trough" },
        { "23", "saddle" },
        { "24", "abyssal hills" },
        { "25", "apron" },
        { "26", "archipelagic apron" },
        { "27", "borderland" },
        { "28", "continental margin" },
        { "29", "continental rise" },
        { "30", "escarpment" },
        { "31", "fan" },
        { "32", "fracture zone" },
        { "33", "gap" },
        { "34", "guyot" },
        { "35", "hill" },
        { "36", "hole" },
        { "37", "levee" },
        { "38", "median valley" },
        { "39", "moat" },
        { "40", "mountains" },
        { "41", "peak" },
        { "42", "province" },
        { "43", "rise" },
        { "44", "sea channel" },
        { "45", "seamount chain" },
        { "46", "shelf-edge" },
        { "47", "sill" },
        { "48", "slope" },
        { "49", "terrace" },
        { "50", "valley" },
        { "51", "canal" },
        { "52", "lake" },
        { "53", "river" },
        { "54", "reach" }
    };
        /// <summary>
        /// Codes 1 to 4; codes 1 and 2 are the general entries.
        /// </summary>
        private static Dictionary<string, string> CATSILValues = new Dictionary<string, string>
    {
        { "1", "silo in general" },
        { "2", "tank in general" },
        { "3", "grain elevator" },
        { "4", "water tower" }
    };
        /// <summary>
        /// Codes 1 to 10.
        /// </summary>
        private static Dictionary<string, string> CATSITValues = new Dictionary<string, string>
    {
        { "1", "port control" },
        { "2", "port entry and departure" },
        { "3", "International Port Traffic" },
        { "4", "berthing" },
        { "5", "dock" },
        { "6", "lock" },
        { "7", "flood barrage" },
        { "8", "bridge passage" },
        { "9", "dredging" },
        { "10", "traffic control light" }
    };
        /// <summary>
        /// Fifteen codes, 1 to 15.
        /// </summary>
        private static Dictionary<string, string> CATSIWValues = new Dictionary<string, string>
    {
        { "1", "danger" },
        { "2", "maritime obstruction" },
        { "3", "cable" },
        { "4", "military practice" },
        { "5", "distress" },
        { "6", "weather" },
        { "7", "storm" },
        { "8", "ice" },
        { "9", "time" },
        { "10", "tide" },
        { "11", "tidal stream" },
        { "12", "tide gauge" },
        { "13", "tide scale" },
        { "14", "diving" },
        { "15", "water level gauge" }
    };
        /// <summary>
        /// Seventeen codes, 1 to 17.
        /// </summary>
        private static Dictionary<string, string> CATSLCValues = new Dictionary<string, string>
    {
        { "1", "breakwater" },
        { "2", "groyne (groin)" },
        { "3", "mole" },
        { "4", "pier (jetty)" },
        { "5", "promenade pier" },
        { "6", "wharf (quay)" },
        { "7", "training wall" },
        { "8", "rip rap" },
        { "9", "revetment" },
        { "10", "sea wall" },
        { "11", "landing steps" },
        { "12", "ramp" },
        { "13", "slipway" },
        { "14", "fender" },
        { "15", "solid face wharf" },
        { "16", "open face wharf" },
        { "17", "log ramp" }
    };
        /// <summary>
        /// Codes 1 to 7.
        /// </summary>
        private static Dictionary<string, string> CATSLOValues = new Dictionary<string, string>
    {
        { "1", "cutting" },
        { "2", "embankment" },
        { "3", "dune" },
        { "4", "hill" },
        { "5", "pingo" },
        { "6", "cliff" },
        { "7", "scree" }
    };
        /// <summary>
        /// Fifty-six codes, 1 to 56, with no gaps; descriptions are returned exactly as written,
        /// including punctuation.
        /// </summary>
        private static Dictionary<string, string> CATSPMValues = new Dictionary<string, string>
    {
        { "1", "firing danger area mark" },
        { "2", "target mark" },
        { "3", "marker ship mark" },
        { "4", "degaussing range mark" },
        { "5", "barge mark" },
        { "6", "cable mark" },
        { "7", "spoil ground mark" },
        { "8", "outfall mark" },
        { "9", "ODAS (Ocean-Data- Acquisition-System)" },
        { "10", "recording mark" },
        { "11", "seaplane anchorage mark" },
        { "12", "recreation zone mark" },
        { "13", "private mark" },
        { "14", "mooring mark 431.5;" },
        { "15", "LANBY (Large Automatic Navigational Buoy)" },
        { "16", "leading mark" },
        { "17", "measured distance mark" },
        { "18", "notice mark" },
        { "19", "TSS mark (Traffic Separation Scheme)" },
        { "20", "anchoring prohibited mark" },
        { "21", "berthing prohibited mark" },
        { "22", "overtaking prohibited mark" },
        { "23", "two-way traffic prohibited mark" },
        { "24", "reduced wake mark" },
        { "25", "speed limit mark" },
        { "26", "stop mark" },
        { "27", "general warning mark" },
        { "28", "sound ships siren mark" },
        { "29", "restricted vertical clearance mark" },
        { "30", "maximum vessels draught mark" },
        { "31", "restricted horizontal clearance mark" },
        { "32", "strong current warning mark" },
        { "33", "berthing permitted mark" },
        { "34", "overhead power cable mark" },
        { "35", "channel edge gradient mark" },
        { "36", "telephone mark" },
        { "37", "ferry crossing mark" },
        { "38", "marine traffic lights" },
        { "39", "pipeline mark" },
        { "40", "anchorage mark" },
        { "41", "clearing mark" },
        { "42", "control mark" },
        { "43", "diving mark" },
        { "44", "refuge beacon" },
        { "45", "foul ground mark" },
        { "46", "yachting mark" },
        { "47", "heliport mark" },
        { "48", "GPS mark" },
        { "49", "seaplane landing mark" },
        { "50", "entry prohibited mark" },
        { "51", "work in progress mark" },
        { "52", "mark with unknown purpose" },
        { "53", "wellhead mark" },
        { "54", "channel separation mark" },
        { "55", "marine farm mark" },
        { "56", "artificial reef mark" }
    };
        /// <summary>
        /// Two codes, 1 and 2, with opposite meanings.
        /// </summary>
        private static Dictionary<string, string> CATTRKValues = new Dictionary<string, string>
    {
        { "1", "based on a system of fixed marks" },
        { "2", "not based on a system of fixed marks" }
    };
        /// <summary>
        /// Two codes, 1 and 2, with opposite meanings.
        /// </summary>
        private static Dictionary<string, string> CATTSSValues = new Dictionary<string, string>
    {
        { "1", "IMO - adopted" },
        { "2", "not IMO - adopted" }
    };
        /// <summary>
        /// Twenty-two codes, 1 to 22.
        /// </summary>
        private static Dictionary<string, string> CATVEGValues = new Dictionary<string, string>
    {
        { "1", "grass" },
        { "2", "paddy field" },
        { "3", "bush" },
        { "4", "deciduous wood" },
        { "5", "coniferous wood" },
        { "6", "wood in general (inc mixed wood)" },
        { "7", "mangroves" },
        { "8", "park" },
        { "9", "parkland" },
        { "10", "mixed crops" },
        { "11", "reed" },
        { "12", "moss" },
        { "13", "tree in general" },
        { "14", "evergreen tree" },
        { "15", "coniferous tree" },
        { "16", "palm tree" },
        { "17", "nipa palm tree" },
        { "18", "casuarina tree" },
        { "19", "eucalypt tree" },
        { "20", "deciduous tree" },
        { "21", "mangrove tree" },
        { "22", "filao tree" }
    };
        /// <summary>
        /// Codes 1 to 5.
        /// </summary>
        private static Dictionary<string, string> CATWATValues = new Dictionary<string, string>
    {
        { "1", "breakers" },
        { "2", "eddies" },
        { "3", "overfalls" },
        { "4", "tide rips" },
        { "5", "bombora" }
    };
        /// <summary>
        /// Codes 1 to 4.
        /// </summary>
        private static Dictionary<string, string> CATWEDValues = new Dictionary<string, string>
    {
        { "1", "kelp" },
        { "2", "sea weed" },
        { "3", "sea grass" },
        { "4", "saragasso" }
    };
        /// <summary>
        /// Codes 1 to 5; code 5 has a run of spaces inside its description.
        /// </summary>
        private static Dictionary<string, string> CATWRKValues = new Dictionary<string, string>
    {
        { "1", "non-dangerous wreck" },
        { "2", "dangerous wreck" },
        { "3", "distributed remains of wreck" },
        { "4", "wreck showing mast/masts" },
        { "5", "wreck showing any portion of hull or    superstructure" }
    };
        /// <summary>
        /// Six codes, 1 to 6; the keys are digits while the descriptions carry letter grades, so a
        /// letter such as "A1" as input finds no entry.
        /// </summary>
        private static Dictionary<string, string> CATZOCValues = new Dictionary<string, string>
    {
        { "1", "zone of confidence A1" },
        { "2", "zone of confidence A2" },
        { "3", "zone of confidence B" },
        { "4", "zone of confidence C" },
        { "5", "zone of confidence D" },
        { "6", "zone of confidence U (data not assessed)" }
    };
        /// <summary>
        /// Three codes, 1 to 3.
        /// </summary>
        private static Dictionary<string, string> CAT_TSValues = new Dictionary<string, string>
    {
        { "1", "flood stream" },
        { "2", "ebb stream" },
        { "3", "Other tidal flow" }
    };
        /// <summary>
        /// Thirteen codes, 1 to 13; the pairs shown as "white over red" in FormatAttributeString's
        /// slash handling come from lookups like these, with code 1 white and code 3 red.
        /// </summary>
        private static Dictionary<string, string> COLOURValues = new Dictionary<string, string>
    {
        { "1", "white" },
        { "2", "black" },
        { "3", "red" },
        { "4", "green" },
        { "5", "blue" },
        { "6", "yellow" },
        { "7", "grey" },
        { "8", "brown" },
        { "9", "amber" },
        { "10", "violet" },
        { "11", "orange" },
        { "12", "magenta" },
        { "13", "pink" }
    };
        /// <summary>
        /// Codes 1 to 6.
        /// </summary>
        private static Dictionary<string, string> COLPATValues = new Dictionary<string, string>
    {
        { "1", "horizontal stripes" },
        { "2", "vertical stripes" },
        { "3", "diagonal stripes" },
        { "4", "squared" },
        { "5", "stripes (direction unknown)" },
        { "6", "border stripe" }
    };
        /// <summary>
        /// Codes 1 to 5, with no entry for 0.
        /// </summary>
        private static Dictionary<string, string> CONDTNValues = new Dictionary<string, string>
    {
        { "1", "under construction" },
        { "2", "ruined" },
        { "3", "under reclamation" },
        { "4", "wingless" },
        { "5", "planned construction" }
    };
        /// <summary>
        /// Three codes, 1 to 3; codes 1 and 3 differ only in the parenthesised remark.
        /// </summary>
        private static Dictionary<string, string> CONRADValues = new Dictionary<string, string>
    {
        { "1", "radar conspicuous" },
        { "2", "not radar conspicuous" },
        { "3", "radar conspicuous (has radar reflector)" }
    };
        /// <summary>
        /// Two codes; code 2 has a run of spaces inside the description.
        /// </summary>
        private static Dictionary<string, string> CONVISValues = new Dictionary<string, string>
    {
        { "1", "visually conspicuous" },
        { "2", "not visually    conspicuous" }
    };
        /// <summary>
        /// Codes 1 to 4.
        /// </summary>
        private static Dictionary<string, string> DUNITSValues = new Dictionary<string, string>
    {
        { "1", "metres" },
        { "2", "fathoms and feet" },
        { "3", "feet" },
        { "4", "fathoms and fractions" }
    };
        /// <summary>
        /// Codes 1 to 4.
        /// </summary>
        private static Dictionary<string, string> EXCLITValues = new Dictionary<string, string>
    {
        { "1", "light shown without change of character" },
        { "2", "daytime light" },
        { "3", "fog light" },
        { "4", "night light" }
    };
        /// <summary>
        /// Three codes, 1 to 3, each with a run of spaces inside the description.
        /// </summary>
        private static Dictionary<string, string> EXPSOUValues = new Dictionary<string, string>
    {
        { "1", "within the range of depth of the surrounding    depth area" },
        { "2", "shoaler than the range of depth of the    surrounding depth area" },
        { "3", "deeper than the range of depth of the    surrounding depth area" }
    };
        /// <summary>
        /// Forty-two codes, 1 to 42, with no gaps.
        /// </summary>
        private static Dictionary<string, string> FUNCTNValues = new Dictionary<string, string>
    {
        { "1", "No function / service of major interest" },
        { "2", "harbour-masters office" },
        { "3", "custom office" },
        { "4", "health office" },
        { "5", "hospital" },
        { "6", "post office" },
        { "7", "hotel" },
        { "8", "railway station" },
        { "9", "police station" },
        { "10", "water-police station" },
        { "11", "pilot office" },
        { "12", "pilot lookout" },
        { "13", "bank office" },
        { "14", "headquarters for district control" },
        { "15", "transit shed/warehouse" },
        { "16", "factory" },
        { "17", "power station" },
        { "18", "administrative" },
        { "19", "educational facility" },
        { "20", "church" },
        { "21", "chapel" },
        { "22", "temple" },
        { "23", "pagoda" },
        { "24", "shinto shrine" },
        { "25", "buddhist temple" },
        { "26", "mosque" },
        { "27", "marabout" },
        { "28", "lookout" },
        { "29", "communication" },
        { "30", "television" },
        { "31", "radio" },
        { "32", "radar" },
        { "33", "light support" },
        { "34", "microwave" },
        { "35", "cooling" },
        { "36", "observation" },
        { "37", "timeball" },
        { "38", "clock" },
        { "39", "control" },
        { "40", "airship mooring" },
        { "41", "stadium" },
        { "42", "bus station" }
    };
        /// <summary>
        /// Codes 1 to 131 with no entry for 111, so 130 entries in all; a value of 111 looks up as
        /// empty and formats as "111(unknown value)". Code 13's description holds escaped quote
        /// characters, which appear as plain quotes in output.
        /// </summary>
        private static Dictionary<string, string> HORDATValues = new Dictionary<string, string>
    {
        { "1", "WGS 72" },
        { "2", "WGS 84" },
        { "3", "European 1950" },
        { "4", "Potsdam Datum" },
        { "5", "Adindan" },
        { "6", "Afgooye" },
        { "7", "Ain el Abd 1970" },
        { "8", "Anna 1 Astro 1965" },
        { "9", "Antigua Island Astro 1943" },
        { "10", "Arc 1950" },
        { "11", "Arc 1960" },
        { "12", "Ascension Island 1958" },
        { "13", "Astro beacon \"E\" 1945" },
        { "14", "Astro DOS 71/4" },
        { "15", "Astro Tern Island (FRIG) 1961" },
        { "16", "Astronomical Station 1952" },
        { "17", "Australian Geodetic 1966" },
        { "18", "Australian Geodetic 1984" },
        { "19", "Ayabelle Lighthouse" },
        { "20", "Bellevue (IGN)" },
        { "21", "Bermuda 1957" },
        { "22", "Bissau" },
        { "23", "Bogota Observatory" },
        { "24", "Bukit Rimpah" },
        { "25", "Camp Area Astro" },
        { "26", "Campo Inchauspe 1969" },
        { "27", "Canton Astro 1966" },
        { "28", "Cape" },
        { "29", "Cape Canaveral" },
        { "30", "Carthage" },
        { "31", "Chatam Island Astro 1971" },
        { "32", "Chua Astro" },
        { "33", "Corrego Alegre" },
        { "34", "Dabola" },
        { "35", "Djakarta (Batavia)" },
        { "36", "DOS 1968" },
        { "37", "Easter Island 1967" },
        { "38", "European 1979" },
        { "39", "Fort Thomas 1955" },
        { "40", "Gan 1970" },
        { "41", "Geodetic Datum 1949" },
        { "42", "Graciosa Base SW 1948" },
        { "43", "Guam 1963" },
        { "44", "Gunung Segara" },
        { "45", "GUX 1 Astro" },
        { "46", "Herat North" },
        { "47", "Hjorsey 1955" },
        { "48", "Hong Kong 1963" },
        { "49", "Hu-Tzu-Shan" },
        { "50", "Indian" },
        { "51", "Indian 1954" },
        { "52", "Indian 1975" },
        { "53", "Ireland 1965" },
        { "54", "ISTS 061 Astro 1968" },
        { "55", "ISTS 073 Astro 1969" },
        { "56", "Johnston Island 1961" },
        { "57", "Kandawala" },
        { "58", "Kerguelen Island 1949" },
        { "59", "Kertau 1948" },
        { "60", "Kusaie Astro 1951" },
        { "61", "L. C. 5 Astro 1961" },
        { "62", "Leigon" },
        { "63", "Liberia 1964" },
        { "64", "Luzon" },
        { "65", "Mahe 1971" },
        { "66", "Massawa" },
        { "67", "Merchich" },
        { "68", "Midway Astro 1961" },
        { "69", "Minna" },
        { "70", "Montserrat Island Astro 1958" },
        { "71", "MPoraloko" },
        { "72", "Nahrwan" },
        { "73", "Naparima, BWI" },
        { "74", "North American 1927" },
        { "75", "North American 1983" },
        { "76", "Observatorio Meteorologico 1939" },
        { "77", "Old Egyptian 1907" },
        { "78", "Old Hawaiian" },
        { "79", "Oman" },
        { "80", "Ordnance Survey of Great Britain 1936" },
        { "81", "Pico de las Nieves" },
        { "82", "Pitcairn Astro 1967" },
        { "83", "Point 58" },
        { "84", "Pointe Noire 1948" },
        { "85", "Porto Santo 1936" },
        { "86", "Provisional South American 1956" },
        { "87", "Provisional South Chilean 1963 (also known    as Hito XVIII 1963)" },
        { "88", "Puerto Rico" },
        { "89", "Qatar national" },
        { "90", "Qornoq" },
        { "91", "Reunion" },
        { "92", "Rome 1940" },
        { "93", "Santo (DOS) 1965" },
        { "94", "Sao Braz" },
        { "95", "Sapper Hill 1943" },
        { "96", "Schwarzeck" },
        { "97", "Selvagem Grande 1938" },
        { "98", "South American 1969" },
        { "99", "South Asia" },
        { "100", "Tananarive Observatory 1925" },
        { "101", "Timbalai 1948" },
        { "102", "Tokyo" },
        { "103", "Tristan Astro 1968" },
        { "104", "Viti Levu 1916" },
        { "105", "Wake-Eniwetok 1960" },
        { "106", "Wake Island Astro 1952" },
        { "107", "Yacare" },
        { "108", "Zanderij" },
        { "109", "American Samoa 1962" },
        { "110", "Deception Island Indian 1960" },
        { "112", "Indonesian 1974" },
        { "113", "North Sahara 1959" },
        { "114", "Pulkovo 1942" },
        { "115", "S-42 (Pulkovo 1942)" },
        { "116", "S-JYSK" },
        { "117", "Voirol 1950" },
        { "118", "Average Terrestrial System 1977" },
        { "119", "Compensation Géodésique du Québec 1977" },
        { "120", "Finnish (KKJ)" },
        { "121", "Ordnance Survey of Ireland" },
        { "122", "Revised Kertau" },
        { "123", "Revised Nahrwan" },
        { "124", "GGRS 76 (Greece)" },
        { "125", "Nouvelle Triangulation de France" },
        { "126", "RT 90 (Sweden)" },
        { "127", "Geocentric Datum of Australia (GDA)" },
        { "128", "BJZ54 (A954 Beijing Coordinates)" },
        { "129", "Modified BJZ54" },
        { "130", "GDZ80" },
        { "131", "Local datum" }
    };
        /// <summary>
        /// Two codes, 1 and 2.
        /// </summary>
        private static Dictionary<string, string> HUNITSValues = new Dictionary<string, string>
    {
        { "1", "metres" },
        { "2", "feet" }
    };
        /// <summary>
        /// Three codes, 1 to 3.
        /// </summary>
        private static Dictionary<string, string> JRSDTNValues = new Dictionary<string, string>
    {
        { "1", "international" },
        { "2", "national" },
        { "3", "national sub-division" }
    };
        /// <summary>
        /// Twenty-nine codes, 1 to 29; slashes and plus signs inside descriptions are text only,
        /// since slash splitting applies to raw values before lookup.
        /// </summary>
        private static Dictionary<string, string> LITCHRValues = new Dictionary<string, string>
    {
        { "1", "fixed" },
        { "2", "flashing" },
        { "3", "long-flashing" },
        { "4", "quick-flashing" },
        { "5", "very quick-flashing" },
        { "6", "ultra quick-flashing" },
        { "7", "isophased" },
        { "8", "occulting" },
        { "9", "interrupted quick-flashing" },
        { "10", "interrupted very quick- flashing" },
        { "11", "interrupted ultra quick- flashing" },
        { "12", "morse" },
        { "13", "fixed/flash" },
        { "14", "flash/long-flash" },
        { "15", "occulting/flash" },
        { "16", "fixed/long-flash" },
        { "17", "occulting alternating" },
        { "18", "long-flash alternating" },
        { "19", "flash alternating" },
        { "20", "group alternating" },
        { "21", "2 fixed (vertical)" },
        { "22", "2 fixed (horizontal)" },
        { "23", "3 fixed (vertical)" },
        { "24", "3 fixed (horizontal)" },
        { "25", "quick-flash plus long- flash" },
        { "26", "very quick-flash plus long- flash" },
        { "27", "ultra quick-flash plus long- flash" },
        { "28", "alternating" },
        { "29", "fixed and alternating flashing" }
    };
        /// <summary>
        /// Codes 1 to 8.
        /// </summary>
        private static Dictionary<string, string> LITVISValues = new Dictionary<string, string>
    {
        { "1", "high intensity" },
        { "2", "low intensity" },
        { "3", "faint" },
        { "4", "intensified" },
        { "5", "unintensified" },
        { "6", "visibility deliberately restricted" },
        { "7", "obscured" },
        { "8", "partially obscured" }
    };
        /// <summary>
        /// Ten codes, 1 to 10; codes 9 and 10 cover the cases outside the named systems.
        /// </summary>
        private static Dictionary<string, string> MARSYSValues = new Dictionary<string, string>
    {
        { "1", "IALA A" },
        { "2", "IALA B" },
        { "3", "modified US" },
        { "4", "old US" },
        { "5", "US intracoastal waterway" },
        { "6", "US uniform state" },
        { "7", "US western rivers" },
        { "8", "SIGNI" },
        { "9", "no system" },
        { "10", "other system" }
    };
        /// <summary>
        /// Codes 1 to 9.
        /// </summary>
        private static Dictionary<string, string> NATCONValues = new Dictionary<string, string>
    {
        { "1", "masonry" },
        { "2", "concreted" },
        { "3", "loose boulders" },
        { "4", "hard surfaced" },
        { "5", "unsurfaced" },
        { "6", "wooden" },
        { "7", "metal" },
        { "8", "glass reinforced plastic (GRP)" },
        { "9", "painted" }
    };
        /// <summary>
        /// Ten codes, 1 to 10.
        /// </summary>
        private static Dictionary<string, string> NATQUAValues = new Dictionary<string, string>
    {
        { "1", "fine" },
        { "2", "medium" },
        { "3", "coarse" },
        { "4", "broken" },
        { "5", "sticky" },
        { "6", "soft" },
        { "7", "stiff" },
        { "8", "volcanic" },
        { "9", "calcareous" },
        { "10", "hard" }
    };
        /// <summary>
        /// Eighteen codes, 1 to 18.
        /// </summary>
        private static Dictionary<string, string> NATSURValues = new Dictionary<string, string>
    {
        { "1", "mud" },
        { "2", "clay" },
        { "3", "silt" },
        { "4", "sand" },
        { "5", "stone" },
        { "6", "gravel" },
        { "7", "pebbles" },
        { "8", "cobbles" },
        { "9", "rock" },
        { "10", "marsh" },
        { "11", "lava" },
        { "12", "snow" },
        { "13", "ice" },
        { "14", "coral" },
        { "15", "swamp" },
        { "16", "bog/moor" },
        { "17", "shells" },
        { "18", "boulder" }
    };
        /// <summary>
        /// Twenty-two codes, 1 to 22.
        /// </summary>
        private static Dictionary<string, string> PRODCTValues = new Dictionary<string, string>
    {
        { "1", "oil" },
        { "2", "gas" },
        { "3", "water" },
        { "4", "stone" },
        { "5", "coal" },
        { "6", "ore" },
        { "7", "chemicals" },
        { "8", "drinking water" },
        { "9", "milk" },
        { "10", "bauxite" },
        { "11", "coke" },
        { "12", "iron ingots" },
        { "13", "salt" },
        { "14", "sand" },
        { "15", "timber" },
        { "16", "sawdust/wood chips" },
        { "17", "scrap metal" },
        { "18", "liquified natural gas (LNG)" },
        { "19", "liquified petroleum gas (LPG)" },
        { "20", "wine" },
        { "21", "cement" },
        { "22", "grain" }
    };
        /// <summary>
        /// Codes 1 to 5; codes 1 and 4 share descriptions with HUNITSValues but under different
        /// keys, so the two tables are not interchangeable.
        /// </summary>
        private static Dictionary<string, string> PUNITSValues = new Dictionary<string, string>
    {
        { "1", "metres" },
        { "2", "degrees of arc" },
        { "3", "millimeters" },
        { "4", "feet" },
        { "5", "cables" }
    };
        /// <summary>
        /// Eleven codes, 1 to 11.
        /// </summary>
        private static Dictionary<string, string> QUAPOSValues = new Dictionary<string, string>
    {
        { "1", "surveyed" },
        { "2", "unsurveyed" },
        { "3", "inadequately surveyed" },
        { "4", "approximate" },
        { "5", "position doubtful" },
        { "6", "unreliable" },
        { "7", "reported (not surveyed)" },
        { "8", "reported (not confirmed)" },
        { "9", "estimated" },
        { "10", "precisely known" },
        { "11", "calculated" }
    };
        /// <summary>
        /// Eleven codes, 1 to 11.
        /// </summary>
        private static Dictionary<string, string> QUASOUValues = new Dictionary<string, string>
    {
        { "1", "depth known" },
        { "2", "depth unknown" },
        { "3", "doubtful sounding" },
        { "4", "unreliable sounding" },
        { "5", "no bottom found at value shown" },
        { "6", "least depth known" },
        { "7", "least depth unknown, safe clearance at value shown" },
        { "8", "value reported (not surveyed)" },
        { "9", "value reported (not confirmed)" },
        { "10", "maintained depth" },
        { "11", "not regularly maintained" }
    };
        /// <summary>
        /// Codes 1 to 27 with no entry for 20, so 26 entries; a value of 20 looks up as empty and
        /// formats with the "(unknown value)" marker.
        /// </summary>
        private static Dictionary<string, string> RESTRNValues = new Dictionary<string, string>
    {
        { "1", "anchoring prohibited" },
        { "2", "anchoring restricted" },
        { "3", "fishing prohibited" },
        { "4", "fishing restricted" },
        { "5", "trawling prohibited" },
        { "6", "trawling restricted" },
        { "7", "entry prohibited" },
        { "8", "entry restricted" },
        { "9", "dredging prohibited" },
        { "10", "dredging restricted" },
        { "11", "diving prohibited" },
        { "12", "diving restricted" },
        { "13", "no wake" },
        { "14", "area to be avoided" },
        { "15", "construction prohibited" },
        { "16", "discharging prohibited" },
        { "17", "discharging restricted" },
        { "18", "industrial or mineral exploration/development prohibited" },
        { "19", "industrial or mineral exploration/development restricted" },
        { "21", "drilling restricted" },
        { "22", "removal of historical artifacts prohibited" },
        { "23", "cargo transhipment (lightering) prohibited" },
        { "24", "dragging prohibited" },
        { "25", "stopping prohibited" },
        { "26", "landing prohibited" },
        { "27", "speed restricted" }
    };
        /// <summary>
        /// Codes 1 to 4.
        /// </summary>
        private static Dictionary<string, string> SIGGENValues = new Dictionary<string, string>
    {
        { "1", "automatically" },
        { "2", "by wave action" },
        { "3", "by hand" },
        { "4", "by wind" }
    };
        /// <summary>
        /// Unlike the other tables, both keys here are text rather than digit codes, so a lookup
        /// needs a raw value equal to one of these exact strings.
        /// </summary>
        private static Dictionary<string, string> SIGGRPValues = new Dictionary<string, string>
    {
        { "Light characteristic", "SIGGRP Indication" },
        { "VQ(6)+LFl Fl+LFl(2+3) Fl(2)+Lfl(3) Ffl Mo(AA) AlFl(2W+1R) AlLFlWR FOcW AlOc(4)WR", "(6)(1)(1)(2+3)    (2)(3)    ()(1)    (AA)    (2+1)    (2)    ()(1)    (4)" }
    };
        /// <summary>
        /// Eighteen codes, 1 to 18.
        /// </summary>
        private static Dictionary<string, string> STATUSValues = new Dictionary<string, string>
    {
        { "1", "permanent" },
        { "2", "occasional" },
        { "3", "recommended" },
        { "4", "not in use" },
        { "5", "periodic/intermittent" },
        { "6", "reserved" },
        { "7", "temporary" },
        { "8", "private" },
        { "9", "mandatory" },
        { "10", "destroyed/ruined" },
        { "11", "extinguished" },
        { "12", "illuminated" },
        { "13", "historic" },
        { "14", "public" },
        { "15", "synchronized" },
        { "16", "watched" },
        { "17", "un-watched" },
        { "18", "existence doubtful" }
    };
        /// <summary>
        /// Codes 1 to 6.
        /// </summary>
        private static Dictionary<string, string> SURTYPValues = new Dictionary<string, string>
    {
        { "1", "reconnaissance/sketch survey" },
        { "2", "controlled survey" },
        { "3", "unsurveyed" },
        { "4", "examination survey" },
        { "5", "passage survey" },
        { "6", "remotely sensed" }
    };
        /// <summary>
        /// Fourteen codes, 1 to 14.
        /// </summary>
        private static Dictionary<string, string> TECSOUValues = new Dictionary<string, string>
    {
        { "1", "found by echo- sounder" },
        { "2", "found by side scan sonar" },
        { "3", "found by multi-beam" },
        { "4", "found by diver" },
        { "5", "found by lead-line" },
        { "6", "swept by wire-drag" },
        { "7", "found by laser" },
        { "8", "swept by vertical acoustic system" },
        { "9", "found by electromagnetic sensor" },
        { "10", "photogrammetry" },
        { "11", "satellite imagery" },
        { "12", "found by levelling" },
        { "13", "swept by side-scan sonar" },
        { "14", "computer generated" }
    };
        /// <summary>
        /// Thirty-three codes, 1 to 33; several descriptions contain commas or parentheses, which
        /// are returned as part of one string.
        /// </summary>
        private static Dictionary<string, string> TOPSHPValues = new Dictionary<string, string>
    {
        { "1", "cone, point up" },
        { "2", "cone, point down" },
        { "3", "sphere" },
        { "4", "2 spheres" },
        { "5", "cylinder (can)" },
        { "6", "board" },
        { "7", "x-shape (St. Andrews cross)" },
        { "8", "upright cross (St Georges cross)" },
        { "9", "cube, point up" },
        { "10", "2 cones, point to point" },
        { "11", "2 cones, base to base" },
        { "12", "rhombus (diamond)" },
        { "13", "2 cones (points upward)" },
        { "14", "2 cones (points downward)" },
        { "15", "besom, point up (broom or perch)" },
        { "16", "besom, point down (broom or perch)" },
        { "17", "flag" },
        { "18", "sphere over rhombus" },
        { "19", "square" },
        { "20", "rectangle, horizontal" },
        { "21", "rectangle, vertical" },
        { "22", "trapezium, up" },
        { "23", "trapezium, down" },
        { "24", "triangle, point up" },
        { "25", "triangle, point down" },
        { "26", "circle" },
        { "27", "two upright crosses (one over the other)" },
        { "28", "T-shape" },
        { "29", "triangle pointing up over a circle" },
        { "30", "upright cross over a circle" },
        { "31", "rhombus over a circle" },
        { "32", "circle over a triangle pointing up" },
        { "33", "other shape (see INFORM)" }
    };
        /// <summary>
        /// Codes 1 to 4.
        /// </summary>
        private static Dictionary<string, string> TRAFICValues = new Dictionary<string, string>
    {
        { "1", "inbound" },
        { "2", "outbound" },
        { "3", "one-way" },
        { "4", "two-way" }
    };
        /// <summary>
        /// Two codes, 1 and 2, with opposite meanings.
        /// </summary>
        private static Dictionary<string, string> T_ACWLValues = new Dictionary<string, string>
    {
        { "1", "better than 0.1 m and 10 minutes" },
        { "2", "worse than 0.1 m or 10 minutes" }
    };
        /// <summary>
        /// Three codes, 1 to 3, each containing runs of spaces that are returned unchanged.
        /// </summary>
        private static Dictionary<string, string> T_MTODValues = new Dictionary<string, string>
    {
        { "1", "simplified harmonic method of tidal    prediction" },
        { "2", "full harmonic method of tidal prediction" },
        { "3", "time and height difference non- harmonic    method" }
    };
        /// <summary>
        /// Thirty codes, 1 to 30, with no gaps.
        /// </summary>
        private static Dictionary<string, string> VERDATValues = new Dictionary<string, string>
    {
        { "1", "Mean low water springs" },
        { "2", "Mean lower low water springs" },
        { "3", "Mean sea level" },
        { "4", "Lowest low water" },
        { "5", "Mean low water" },
        { "6", "Lowest low water springs" },
        { "7", "Approximate mean low water springs" },
        { "8", "Indian spring low water" },
        { "9", "Low water springs" },
        { "10", "Approximate lowest astronomical tide" },
        { "11", "Nearly lowest low water" },
        { "12", "Mean lower low water" },
        { "13", "Low water" },
        { "14", "Approximate mean low water" },
        { "15", "Approximate mean lower low water" },
        { "16", "Mean high water" },
        { "17", "Mean high water springs" },
        { "18", "High water" },
        { "19", "Approximate mean sea level" },
        { "20", "High water springs" },
        { "21", "Mean higher high water" },
        { "22", "Equinoctial spring low water" },
        { "23", "Lowest astronomical tide" },
        { "24", "Local datum" },
        { "25", "International Great Lakes Datum 1985" },
        { "26", "Mean water level" },
        { "27", "Lower low water large tide" },
        { "28", "Higher high water large tide" },
        { "29", "Nearly highest high water" },
        { "30", "highest astronomical tide (HAT)" }
    };
        /// <summary>
        /// Codes 1 to 7.
        /// </summary>
        private static Dictionary<string, string> WATLEVValues = new Dictionary<string, string>
    {
        { "1", "partly submerged at high water" },
        { "2", "always dry" },
        { "3", "always under water/submerged" },
        { "4", "covers and uncovers" },
        { "5", "awash" },
        { "6", "subject to inundation or flooding" },
        { "7", "floating" }
    };

        /// <summary>
        /// This and the following lower-case-named tables through transfValues start at code 0 with
        /// an "Undefined" entry, so for these attributes a zero value gets a description instead of
        /// the empty result it gets from the tables above.
        /// </summary>
        private static Dictionary<string, string> catclrValues = new Dictionary<string, string>
    {
        { "0", "Undefined" },
        { "1", "Not more than" },
        { "2", "Not less than" },
    };
        /// <summary>
        /// Codes 0 to 2; 0 maps to "Undefined".
        /// </summary>
        private static Dictionary<string, string> catcurValues = new Dictionary<string, string>
    {
        { "0", "Undefined" },
        { "1", "Predicted" },
        { "2", "Actual" },
    };
        /// <summary>
        /// Codes 0 to 2; 0 maps to "Undefined".
        /// </summary>
        private static Dictionary<string, string> catnotValues = new Dictionary<string, string>
    {
        { "0", "Undefined" },
        { "1", "Information note" },
        { "2", "Cautionary note" },
    };
        /// <summary>
        /// Codes 0 to 2; 0 maps to "Undefined".
        /// </summary>
        private static Dictionary<string, string> catpstValues = new Dictionary<string, string>
    {
        { "0", "Undefined" },
        { "1", "Primary" },
        { "2", "Secondary" },
    };
        /// <summary>
        /// Codes 0 to 2; 0 maps to "Undefined".
        /// </summary>
        private static Dictionary<string, string> legchrValues = new Dictionary<string, string>
    {
        { "0", "Undefined" },
        { "1", "Rhumb line" },
        { "2", "Great circle (geodesic)" },
    };
        /// <summary>
        /// Codes 0 to 21. Codes 6 and 17 have the same description, so formatted text cannot tell
        /// those two values apart.
        /// </summary>
        private static Dictionary<string, string> pfmethValues = new Dictionary<string, string>
    {
        { "0", "Undefined" },
        { "1", "Dead reckoning" },
        { "2", "Estimated" },
        { "3", "Visual" },
        { "4", "Astronomical" },
        { "5", "RADAR" },
        { "6", "Decca" },
        { "7", "GPS" },
        { "8", "Glonass" },
        { "9", "Loran/Tchaika" },
        { "10", "MFDF" },
        { "11", "Omega" },
        { "12", "Transit/Tsikada" },
        { "13", "dGPS" },
        { "14", "dGlonass" },
        { "15", "dOmega" },
        { "16", "dLoran" },
        { "17", "Decca" },
        { "18", "Hi-fix" },
        { "19", "Syledis" },
        { "20", "Microwave" },
        { "21", "Radar transponder" },
    };
        /// <summary>
        /// Codes 0 to 2; 0 maps to "Undefined".
        /// </summary>
        private static Dictionary<string, string> selectValues = new Dictionary<string, string>
    {
        { "0", "Undefined" },
        { "1", "Planned" },
        { "2", "Alternate" },
    };
        /// <summary>
        /// Codes 0 to 2; 0 maps to "Undefined".
        /// </summary>
        private static Dictionary<string, string> transfValues = new Dictionary<string, string>
    {
        { "0", "Undefined" },
        { "1", "Original position" },
        { "2", "Transferred position" },
    };
        /// <summary>
        /// Unlike the tables just above, this one and the rest start at code 1, so a zero value
        /// looks up as empty.
        /// </summary>
        private static Dictionary<string, string> curstyValues = new Dictionary<string, string>
    {
        { "1", "Solid cursor, style A" },
        { "2", "Open centred cursor, style B" },
    };
        /// <summary>
        /// Two codes, 1 and 2; code 1's description is a full sentence and is returned with its
        /// final period.
        /// </summary>
        private static Dictionary<string, string> vecmrkValues = new Dictionary<string, string>
    {
        { "1", "Time-mark every minute, with a highlighted time-mark every six minutes." },
        { "2", "Only highlighted time-mark every six minutes" },
    };
        /// <summary>
        /// Two codes, 1 and 2.
        /// </summary>
        private static Dictionary<string, string> vecstbValues = new Dictionary<string, string>
    {
        { "1", "Ground stabilised" },
        { "2", "Water stabilised" },
    };
        /// <summary>
        /// Three codes, 1 to 3.
        /// </summary>
        private static Dictionary<string, string> vesrceValues = new Dictionary<string, string>
    {
        { "1", "ARPA target" },
        { "2", "AIS vessel report" },
        { "3", "VTS report" },
    };
        /// <summary>
        /// Five codes, 1 to 5, each a full sentence returned verbatim.
        /// </summary>
        private static Dictionary<string, string> vestatValues = new Dictionary<string, string>
    {
        { "1", "Target shown with large symbol plus vector, heading line and rate or direction of turn indication if available." },
        { "2", "Target shown by oriented small vessel symbol, indicating presence and orientation but no additional information." },
        { "3", "Selected manually for the display of detailed information in a separate data display area." },
        { "4", "Target whose data contravenes pre-set CPA and/or TCPA limits." },
        { "5", "Symbol representing the last valid position of an AIS target before data reception was lost." },
    };

        /// <summary>
        /// Maps each coded attribute to its table. An attribute missing here makes GetEnumString
        /// throw internally and return an empty string. Entries hold references to the same
        /// dictionary objects as the fields above, not copies.
        /// </summary>
        private static Dictionary<IHOAttribute, Dictionary<string, string>> attributeDicts;

        /// <summary>
        /// Runs once, before the first use of any member of the class; all static field
        /// initializers above have already run by then, so every table referenced below is built. A
        /// duplicate key here, or in any table above, makes the collection initializer's Add throw
        /// ArgumentException during type initialization, which surfaces as
        /// TypeInitializationException on every later use of IHOStrings.
        /// </summary>
        static IHOStrings()
        {
            // Each attribute key may appear only once, and the order of entries has no effect on
            // lookups.
            attributeDicts = new Dictionary<IHOAttribute, Dictionary<string, string>>()
        {
            {IHOAttribute._JUSTH, _JUSTHValues},
            {IHOAttribute._JUSTV, _JUSTVValues},
            {IHOAttribute._SPACE, _SPACEValues},
            {IHOAttribute._TINTS, _TINTSValues},
            {IHOAttribute.BCNSHP, BCNSHPValues},
            {IHOAttribute.BOYSHP, BOYSHPValues},
            {IHOAttribute.BUISHP, BUISHPValues},
            {IHOAttribute.CATACH, CATACHValues},
            {IHOAttribute.CATAIR, CATAIRValues},
            {IHOAttribute.CATBRG, CATBRGValues},
            {IHOAttribute.CATBUA, CATBUAValues},
            {IHOAttribute.CATCAM, CATCAMValues},
            {IHOAttribute.CATCAN, CATCANValues},
            {IHOAttribute.CATCBL, CATCBLValues},
            {IHOAttribute.CATCHP, CATCHPValues},
            {IHOAttribute.CATCOA, CATCOAValues},
            {IHOAttribute.CATCON, CATCONValues},
            {IHOAttribute.CATCOV, CATCOVValues},
            {IHOAttribute.CATCRN, CATCRNValues},
            {IHOAttribute.CATCTR, CATCTRValues},
            {IHOAttribute.CATDAM, CATDAMValues},
            {IHOAttribute.CATDIS, CATDISValues},
            {IHOAttribute.CATDOC, CATDOCValues},
            {IHOAttribute.CATDPG, CATDPGValues},
            {IHOAttribute.CATFIF, CATFIFValues},
            {IHOAttribute.CATFNC, CATFNCValues},
            {IHOAttribute.CATFOG, CATFOGValues},
            {IHOAttribute.CATFOR, CATFORValues},
            {IHOAttribute.CATFRY, CATFRYValues},
            {IHOAttribute.CATGAT, CATGATValues},
            {IHOAttribute.CATHAF, CATHAFValues},
            {IHOAttribute.CATHLK, CATHLKValues},
            {IHOAttribute.CATICE, CATICEValues},
            {IHOAttribute.CATINB, CATINBValues},
            {IHOAttribute.CATLAM, CATLAMValues},
            {IHOAttribute.CATLIT, CATLITValues},
            {IHOAttribute.CATLMK, CATLMKValues},
            {IHOAttribute.CATLND, CATLNDValues},
            {IHOAttribute.CATMFA, CATMFAValues},
            {IHOAttribute.CATMOR, CATMORValues},
            {IHOAttribute.CATMPA, CATMPAValues},
            {IHOAttribute.CATNAV, CATNAVValues},
            {IHOAttribute.CATOBS, CATOBSValues},
            {IHOAttribute.CATOFP, CATOFPValues},
            {IHOAttribute.CATOLB, CATOLBValues},
            {IHOAttribute.CATPIL, CATPILValues},
            {IHOAttribute.CATPIP, CATPIPValues},
            {IHOAttribute.CATPLE, CATPLEValues},
            {IHOAttribute.CATPRA, CATPRAValues},
            {IHOAttribute.CATPYL, CATPYLValues},
            {IHOAttribute.CATQUA, CATQUAValues},
            {IHOAttribute.CATRAS, CATRASValues},
            {IHOAttribute.CATREA, CATREAValues},
            {IHOAttribute.CATROD, CATRODValues},
            {IHOAttribute.CATROS, CATROSValues},
            {IHOAttribute.CATRSC, CATRSCValues},
            {IHOAttribute.CATRTB, CATRTBValues},
            {IHOAttribute.CATRUN, CATRUNValues},
            {IHOAttribute.CATSCF, CATSCFValues},
            {IHOAttribute.CATSEA, CATSEAValues},
            {IHOAttribute.CATSIL, CATSILValues},
            {IHOAttribute.CATSIT, CATSITValues},
            {IHOAttribute.CATSIW, CATSIWValues},
            {IHOAttribute.CATSLC, CATSLCValues},
            {IHOAttribute.CATSLO, CATSLOValues},
            {IHOAttribute.CATSPM, CATSPMValues},
            {IHOAttribute.CATTRK, CATTRKValues},
            {IHOAttribute.CATTSS, CATTSSValues},
            {IHOAttribute.CATVEG, CATVEGValues},
            {IHOAttribute.CATWAT, CATWATValues},
            {IHOAttribute.CATWED, CATWEDValues},
            {IHOAttribute.CATWRK, CATWRKValues},
            {IHOAttribute.CATZOC, CATZOCValues},
            {IHOAttribute.CAT_TS, CAT_TSValues},
            {IHOAttribute.COLOUR, COLOURValues},
            {IHOAttribute.COLPAT, COLPATValues},
            {IHOAttribute.CONDTN, CONDTNValues},
            {IHOAttribute.CONRAD, CONRADValues},
            {IHOAttribute.CONVIS, CONVISValues},
            {IHOAttribute.DUNITS, DUNITSValues},
            {IHOAttribute.EXCLIT, EXCLITValues},
            {IHOAttribute.EXPSOU, EXPSOUValues},
            {IHOAttribute.FUNCTN, FUNCTNValues},
            {IHOAttribute.HORDAT, HORDATValues},
            {IHOAttribute.HUNITS, HUNITSValues},
            {IHOAttribute.JRSDTN, JRSDTNValues},
            {IHOAttribute.LITCHR, LITCHRValues},
            {IHOAttribute.LITVIS, LITVISValues},
            {IHOAttribute.MARSYS, MARSYSValues},
            {IHOAttribute.NATCON, NATCONValues},
            {IHOAttribute.NATQUA, NATQUAValues},
            {IHOAttribute.NATSUR, NATSURValues},
            {IHOAttribute.PRODCT, PRODCTValues},
            {IHOAttribute.PUNITS, PUNITSValues},
            {IHOAttribute.QUAPOS, QUAPOSValues},
            {IHOAttribute.QUASOU, QUASOUValues},
            {IHOAttribute.RESTRN, RESTRNValues},
            {IHOAttribute.SIGGEN, SIGGENValues},
            {IHOAttribute.SIGGRP, SIGGRPValues},
            {IHOAttribute.STATUS, STATUSValues},
            {IHOAttribute.SURTYP, SURTYPValues},
            {IHOAttribute.TECSOU, TECSOUValues},
            {IHOAttribute.TOPSHP, TOPSHPValues},
            {IHOAttribute.TRAFIC, TRAFICValues},
            {IHOAttribute.T_ACWL, T_ACWLValues},
            {IHOAttribute.T_MTOD, T_MTODValues},
            {IHOAttribute.VERDAT, VERDATValues},
            {IHOAttribute.WATLEV, WATLEVValues},
            {IHOAttribute.catclr, catclrValues},
            {IHOAttribute.catcur, catcurValues},
            {IHOAttribute.catnot, catnotValues},
            {IHOAttribute.catpst, catpstValues},
            {IHOAttribute.legchr, legchrValues},
            {IHOAttribute.pfmeth, pfmethValues},
            {IHOAttribute.select, selectValues},
            {IHOAttribute.transf, transfValues},
            {IHOAttribute.cursty, curstyValues},
            {IHOAttribute.vecmrk, vecmrkValues},
            {IHOAttribute.vecstb, vecstbValues},
            {IHOAttribute.vesrce, vesrceValues},
            {IHOAttribute.vestat, vestatValues},
        };
        }
    }
}
