/*
 * Decodes the DSSI field's fixed sequence of three real coordinate origins, three coordinate
 * multiplication factors and seven record counts, all read once in the constructor from offset 0
 * onward. Nothing is scaled or checked here; the raw values are exposed unchanged through
 * read-only properties.
 */
using System;

namespace Quamero.Data.S101
{
    /// <summary>
    /// DSSI: coordinate origins DCOX/DCOY/DCOZ (b48, 64-bit reals), multiplication factors
    /// CMFX/CMFY/CMFZ (b14) and the record counts (b14).
    /// </summary>
    public class S101DatasetStructureInformationField : S101BaseField
    {
        private double dcox;
        private double dcoy;
        private double dcoz;
        private uint cmfx;
        private uint cmfy;
        private uint cmfz;
        private uint noir;
        private uint nopn;
        private uint nomn;
        private uint nocn;
        private uint noxn;
        private uint nosn;
        private uint nofr;

        public S101DatasetStructureInformationField(S101FieldArea fieldArea)
        {
            // GetB48 returns the 64-bit value as a long, and Int64BitsToDouble reinterprets those
            // bits as an IEEE 754 double, so a numeric cast in its place would give a wrong
            // origin; for example the bit pattern 0x3FF0000000000000 decodes to 1.0.
            dcox = BitConverter.Int64BitsToDouble(fieldArea.GetB48(ref offset));
            dcoy = BitConverter.Int64BitsToDouble(fieldArea.GetB48(ref offset));
            dcoz = BitConverter.Int64BitsToDouble(fieldArea.GetB48(ref offset));
            // The reads follow the field's order: the three factors, then the counts of
            // information type, point, multi point, curve, composite curve, surface and feature
            // type records.
            cmfx = fieldArea.GetB14(ref offset);
            cmfy = fieldArea.GetB14(ref offset);
            cmfz = fieldArea.GetB14(ref offset);
            noir = fieldArea.GetB14(ref offset);
            nopn = fieldArea.GetB14(ref offset);
            nomn = fieldArea.GetB14(ref offset);
            nocn = fieldArea.GetB14(ref offset);
            noxn = fieldArea.GetB14(ref offset);
            nosn = fieldArea.GetB14(ref offset);
            nofr = fieldArea.GetB14(ref offset);
        }

        public double DatasetCoordinateOriginX { get { return dcox; } }
        public double DatasetCoordinateOriginY { get { return dcoy; } }
        public double DatasetCoordinateOriginZ { get { return dcoz; } }
        public uint CoordinateMultiplicationFactorX { get { return cmfx; } }
        public uint CoordinateMultiplicationFactorY { get { return cmfy; } }
        public uint CoordinateMultiplicationFactorZ { get { return cmfz; } }
        public uint NumberOfInformationTypeRecords { get { return noir; } }
        public uint NumberOfPointRecords { get { return nopn; } }
        public uint NumberOfMultiPointRecords { get { return nomn; } }
        public uint NumberOfCurveRecords { get { return nocn; } }
        public uint NumberOfCompositeCurveRecords { get { return noxn; } }
        public uint NumberOfSurfaceRecords { get { return nosn; } }
        public uint NumberOfFeatureTypeRecords { get { return nofr; } }
    }
}
