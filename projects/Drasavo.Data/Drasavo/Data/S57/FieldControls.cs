/*
 * Parses and writes a field-controls prefix made of a structure code, a type code and an escape
 * sequence that picks the lexical level. An instance is either parsed from a FieldArea's leading
 * bytes or built from the three values. EncodeToField writes it back through a FieldAreaEncoder.
 * The static instances are ready-made combinations of the three values.
 */
using System;
using System.Collections.Generic;

using Quamero.Data.IHO;

namespace Drasavo.Data.S57
{
    public class FieldControls
    {
        #region Class Constants
        public const int FieldControlsSize = 9;
        #endregion

        #region Class Fields
        public static readonly FieldControls FieldControlField
            = new FieldControls(DDRDataStructureCode.SingleDataItem, DDRDataTypeCode.CharacterString, LexicalLevel.L0);

        public static readonly FieldControls ISO8211ID =
            new FieldControls(DDRDataStructureCode.SingleDataItem, DDRDataTypeCode.ImplicitIntegerPoint, LexicalLevel.L0);

        public static readonly FieldControls LinearMixed =
            new FieldControls(DDRDataStructureCode.LinearStructure, DDRDataTypeCode.MixedDataTypes, LexicalLevel.L0);

        public static readonly FieldControls MultiMixed =
            new FieldControls(DDRDataStructureCode.MultiDimensionalStructure, DDRDataTypeCode.MixedDataTypes, LexicalLevel.L0);

        public static readonly FieldControls MultiMixed8859
            = new FieldControls(DDRDataStructureCode.MultiDimensionalStructure, DDRDataTypeCode.MixedDataTypes, LexicalLevel.L1);

        public static readonly FieldControls MultiBinary =
            new FieldControls(DDRDataStructureCode.MultiDimensionalStructure, DDRDataTypeCode.BinaryForm, LexicalLevel.L0);

        /// <summary>
        /// Gives the three-character escape written for each lexical level. The parser looks only
        /// at the first character: space, hyphen or percent.
        /// </summary>
        static readonly Dictionary<LexicalLevel, string> escapes = 
            new Dictionary<LexicalLevel, string>()
                {
                    { LexicalLevel.L0, "   " },
                    { LexicalLevel.L1, "-A " },
                    { LexicalLevel.L2, "%/A" }
                };

        static readonly byte[] auxPrint = new [] { (byte)'0', (byte)'0', (byte)';', (byte)'&' };
        #endregion

        #region Constructor
        public FieldControls(FieldArea fieldArea)
        {
            // Codes are stored as ASCII digits, so subtracting 0x30 turns the character 1 into the
            // number 1 before the cast. The cast does not check that the number names a defined
            // enum member.
            const byte ascBuffer = 0x30;

            StructureCode = (DDRDataStructureCode)(fieldArea.Data[0] - ascBuffer);
            TypeCode = (DDRDataTypeCode)(fieldArea.Data[1] - ascBuffer);

            // The escape's first character, at byte 6, picks the level. Any character other than
            // space, '-' or '%' throws.
            switch ((char)fieldArea.Data[6])
            {
                case ' ':
                    EscapeSequence = LexicalLevel.L0;
                    break;
                case '-':
                    EscapeSequence = LexicalLevel.L1;
                    break;
                case '%':
                    EscapeSequence = LexicalLevel.L2;
                    break;
                default:
                    throw new S57DataException("Malformed escape sequence");
            }
        }

        public FieldControls(DDRDataStructureCode structureCode, DDRDataTypeCode typeCode,
                             LexicalLevel escapeSequence)
        {
            StructureCode = structureCode;
            TypeCode = typeCode;
            EscapeSequence = escapeSequence;
        }
        #endregion

        #region Class Properties
        public DDRDataStructureCode StructureCode { get; set; }
        public DDRDataTypeCode TypeCode { get; set; }
        public LexicalLevel EscapeSequence { get; set; }
        #endregion

        #region Class Methods
        /// <summary>
        /// Writes the two codes first, then the four auxPrint bytes, then the three-character
        /// escape. This lines up with the parser's reads at bytes 0, 1 and 6 when each code takes
        /// one byte.
        /// </summary>
        public void EncodeToField(FieldAreaEncoder fieldEncoder)
        {
            fieldEncoder.AddI1((int)StructureCode);
            fieldEncoder.AddI1((int)TypeCode);
            fieldEncoder.AddBytes(auxPrint);
            fieldEncoder.AddISO8859String(escapes[EscapeSequence]);
        }
        #endregion
    }
}
