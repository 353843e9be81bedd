/*
 * Converts between two-letter record-name codes and RecordName values through one fixed table.
 * ToRecordName is a direct dictionary lookup, so an unlisted code throws KeyNotFoundException and
 * a null code throws ArgumentNullException. ToAscii scans the same table entry by entry and
 * returns "??" when no entry carries the given value, so it does not throw.
 */
using System.Collections.Generic;
using System.IO;
using Quamero.Data.IHO.Data;
using Path = System.IO.Path;

namespace Quamero.Data.IHO
{
    public static class AsciiToRecordName
    {
        static Dictionary<string, RecordName> lookup = new Dictionary<string, RecordName>()
        {
            {"DS", RecordName.DS},
            {"DP", RecordName.DP},
            {"DH", RecordName.DH},
            {"DA", RecordName.DA},
            {"CD", RecordName.CD},
            {"CR", RecordName.CR},
            {"ID", RecordName.ID},
            {"IO", RecordName.IO},
            {"IS", RecordName.IS},
            {"FE", RecordName.FE},
            {"VI", RecordName.VI},
            {"VC", RecordName.VC},
            {"VE", RecordName.VE},
            {"VF", RecordName.VF}
        };


        public static RecordName ToRecordName(string code)
        {
            return lookup[code];
        }

        public static string ToAscii(RecordName name)
        {
            foreach (var kvPair in lookup)
                if (kvPair.Value == name)
                    return kvPair.Key;

            return "??";
        }
    }
}
