/*
 * Describes how a numeric attribute is stored: byte width, signedness, the divisor for scaled
 * values, and the raw value that means unknown. Each instance also holds a VariDecoder that reads
 * that width. Shared static instances cover the encodings in use, and a table maps IHO attributes
 * to them through Meta, which throws for any attribute that is not in the table.
 */
namespace Quamero.Data.CM93.Decoding
{
    using Quamero.Data.IHO;
    using System;
    using System.Collections.Generic;
    using System.IO;

    public class NumericAttr
    {
        /// <summary>
        /// Unknown values by width, signedness and enum flag: plain integers use the largest value
        /// of their type, and enums use 0. Only these eight combinations can be built; any other,
        /// such as a signed enum or a width of 3, makes the constructor throw.
        /// </summary>
        static readonly Dictionary<(int bytes, bool signed, bool isEnum), long> _integerUnknowns = new Dictionary<(int bytes, bool signed, bool isEnum), long>
        {
            { (1,false,false),  255 },
            { (1,true,false),  127 },
            { (2,false,false),  65535 },
            { (2,true,false),   32767 },
            { (4,false,false),  4294967295 },
            { (4,true,false),   2147483647 },
            { (1,false,true),  0 },
            { (2,false,true),   0 }
        };

        public static readonly NumericAttr U8 = new NumericAttr(1, false);
        public static readonly NumericAttr S8 = new NumericAttr(1, true);
        /// <summary>
        /// Enum forms: a raw 0 means unknown here, not the type's largest value.
        /// </summary>
        public static readonly NumericAttr E8 = new NumericAttr(1, false, 1, true);
        public static readonly NumericAttr U16 = new NumericAttr(2, false);
        public static readonly NumericAttr S16 = new NumericAttr(2, true);
        public static readonly NumericAttr E16 = new NumericAttr(2, false, 1, true);
        public static readonly NumericAttr U32 = new NumericAttr(4, false);
        public static readonly NumericAttr S32 = new NumericAttr(4, true);
        /// <summary>
        /// Scaled forms: UF16_10 turns raw 125 into 12.5, and UF16_100 turns raw 1234 into 12.34.
        /// </summary>
        public static readonly NumericAttr UF16_10 = new NumericAttr(2, false, 10);
        public static readonly NumericAttr UF16_100 = new NumericAttr(2, false, 100);
        public static readonly NumericAttr SF16_10 = new NumericAttr(2, true, 10);
        public static readonly NumericAttr UF32_10 = new NumericAttr(4, false, 10);
        public static readonly NumericAttr SF32_10 = new NumericAttr(4, true, 10);
        public static readonly NumericAttr SF32_100 = new NumericAttr(4, true, 100);

        public NumericAttr(int bytes, bool isSigned, double divisor = 1d, bool isEnum = false)
        {
            Bytes = bytes;
            IsSigned = isSigned;
            Divisor = divisor;

            // isEnum is used only to choose the unknown value and is not stored.
            var ty = (Bytes, IsSigned, isEnum);
            if (!_integerUnknowns.TryGetValue(ty, out long unknownValue))
            {
                throw new InvalidDataException("Unexpected data configuration");
            }
            UnknownValue = unknownValue;

            Decoder = VariDecoder.FromBytes(Bytes, isSigned);
        }

        /// <summary>
        /// Changing Bytes or IsSigned after construction does not update UnknownValue or Decoder,
        /// which were fixed from the constructor arguments.
        /// </summary>
        public int Bytes { get; set; }
        public bool IsSigned { get; set; }
        public long UnknownValue { get; }
        public double Divisor { get; set; }

        /// <summary>
        /// Compares against the raw integer, before any division by Divisor.
        /// </summary>
        public bool IsUnknown(long value) => UnknownValue == value;

        public VariDecoder Decoder { get; }

        #region Attribute meta

        /// <summary>
        /// Maps each attribute to its stored encoding; for example, a raw VALSOU value is divided
        /// by 100.
        /// </summary>
        static readonly Dictionary<IHOAttribute, NumericAttr> _attributeMeta = new Dictionary<IHOAttribute, NumericAttr>
        {
            { IHOAttribute.CSCALE, NumericAttr.U32},
            { IHOAttribute.MLTYLT, NumericAttr.U8},
            { IHOAttribute.RYRMGV, NumericAttr.U16},
            { IHOAttribute.SCAMAX, NumericAttr.U32},
            { IHOAttribute.SCAMIN, NumericAttr.U32},
            { IHOAttribute.SCVAL1, NumericAttr.U32},
            { IHOAttribute.SCVAL2, NumericAttr.U32},
            { IHOAttribute.SIGFRQ, NumericAttr.U32},
            { IHOAttribute.SDISMN, NumericAttr.U32},
            { IHOAttribute.SDISMX, NumericAttr.U32},
            { IHOAttribute.T_TINT, NumericAttr.U16},

            { IHOAttribute.BURDEP, NumericAttr.UF16_10},
            { IHOAttribute.CSIZE, NumericAttr.UF16_10},
            { IHOAttribute.CURVEL, NumericAttr.UF16_10},
            { IHOAttribute.DRVAL1, NumericAttr.SF32_100},
            { IHOAttribute.DRVAL2, NumericAttr.SF32_100},
            { IHOAttribute.ELEVAT, NumericAttr.SF32_100},
            { IHOAttribute.ESTRNG, NumericAttr.UF16_10},
            { IHOAttribute.HEIGHT, NumericAttr.SF32_100},
            { IHOAttribute.HORACC, NumericAttr.UF16_10},

            { IHOAttribute.HORCLR, NumericAttr.UF16_100},
            { IHOAttribute.HORLEN, NumericAttr.UF16_100},
            { IHOAttribute.HORWID, NumericAttr.UF16_100},
            { IHOAttribute.ICEFAC, NumericAttr.UF16_10},
            { IHOAttribute.LIFCAP, NumericAttr.UF16_10},

            { IHOAttribute.ORIENT, NumericAttr.UF16_100},
            { IHOAttribute.RADIUS, NumericAttr.UF16_10},
            { IHOAttribute.SECTR1, NumericAttr.UF16_100},
            { IHOAttribute.SECTR2, NumericAttr.UF16_100},
            { IHOAttribute.SIGPER, NumericAttr.UF16_100},
            { IHOAttribute.SOUACC, NumericAttr.SF32_100},
            { IHOAttribute.SCALE, NumericAttr.UF16_10},

            { IHOAttribute.VALACM, NumericAttr.SF16_10},
            { IHOAttribute.VALDCO, NumericAttr.SF32_100},
            { IHOAttribute.VALLMA, NumericAttr.UF16_10},
            { IHOAttribute.VALMAG, NumericAttr.SF32_100},
            { IHOAttribute.VALMXR, NumericAttr.UF16_10},
            { IHOAttribute.VALNMR, NumericAttr.UF16_10},
            { IHOAttribute.VALSOU, NumericAttr.SF32_100},

            { IHOAttribute.VERACC, NumericAttr.UF16_100},
            { IHOAttribute.VERCLR, NumericAttr.UF16_100},
            { IHOAttribute.VERCCL, NumericAttr.UF16_100},
            { IHOAttribute.VERCOP, NumericAttr.UF16_100},
            { IHOAttribute.VERCSA, NumericAttr.UF16_100},
            { IHOAttribute.WATLEV, NumericAttr.UF16_100},

            { IHOAttribute.POSACC, NumericAttr.UF16_10},
        };

        /// <summary>
        /// Throws InvalidOperationException for any attribute that is not in the table, rather than
        /// returning null.
        /// </summary>
        public static NumericAttr Meta(IHOAttribute attribute)
        {
            if (!_attributeMeta.TryGetValue(attribute, out NumericAttr result))
            {
                throw new InvalidOperationException($"Attribute {attribute} is not an integer type");
            }

            return result;
        }

        #endregion

        /// <summary>
        /// For example, S16 prints "Signed 2 byte, unknown 32767 / 1".
        /// </summary>
        public override string ToString()
        {
            var sign = IsSigned ? "Signed" : "Unsigned";
            return $"{sign} {Bytes} byte, unknown {UnknownValue} / {Divisor}";
        }
    }
}
