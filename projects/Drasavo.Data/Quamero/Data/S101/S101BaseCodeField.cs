using System.Collections.Generic;

namespace Quamero.Data.S101
{
    /// <summary>
    /// A code table field (ATCS, ITCS, FTCS, IACS, FACS, ARCS): repeated pairs of the catalogue code
    /// (A) and its numeric code (b12), read until the field terminator.
    /// </summary>
    public class S101BaseCodeField : S101BaseField
    {
        private Dictionary<int, string> codes = new Dictionary<int, string>();

        public S101BaseCodeField(S101FieldArea fieldArea)
        {
            while (fieldArea.NotEndOfField(offset))
            {
                string code = fieldArea.GetVariableUTF8String(ref offset);
                int numericCode = fieldArea.GetB12(ref offset);
                codes[numericCode] = code;
            }
        }

        /// <summary>
        /// Catalogue codes by their numeric code.
        /// </summary>
        public Dictionary<int, string> Codes { get { return codes; } }
    }
}
