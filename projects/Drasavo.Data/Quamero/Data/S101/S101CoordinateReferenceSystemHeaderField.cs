/*
 * Parses one CRSH field into its seven subfields and holds the CSAX and VDAT fields that belong to
 * the same coordinate reference system. The constructor reads only the header; the two lists start
 * empty and are filled from separate fields.
 */
using System.Collections.Generic;

namespace Quamero.Data.S101
{
    /// <summary>
    /// CRSH: one coordinate reference system of the CSID record (CRIX, CRST, CSTY b11, CRNM A,
    /// CRSI A, CRSS b11, SCRI A); its axes (CSAX) and vertical datum (VDAT) follow as own fields.
    /// </summary>
    public class S101CoordinateReferenceSystemHeaderField : S101BaseField
    {
        private int crix;
        private CoordinateReferenceSystemType crst;
        private CoordinateSystemType csty;
        private string crnm;
        private string crsi;
        private CoordinateReferenceSystemSource crss;
        private string scri;

        public S101CoordinateReferenceSystemHeaderField(S101FieldArea fieldArea)
        {
            // Subfields are read in their encoded order, each read moving offset past the previous
            // one, so swapping two lines would misalign every later value; integer codes and
            // strings alternate as the format lays them out.
            crix = fieldArea.GetB11(ref offset);
            // The enum casts are unchecked, so a code with no named member is kept as its raw
            // number rather than rejected.
            crst = (CoordinateReferenceSystemType)fieldArea.GetB11(ref offset);
            csty = (CoordinateSystemType)fieldArea.GetB11(ref offset);
            crnm = fieldArea.GetVariableUTF8String(ref offset);
            crsi = fieldArea.GetVariableUTF8String(ref offset);
            crss = (CoordinateReferenceSystemSource)fieldArea.GetB11(ref offset);
            scri = fieldArea.GetVariableUTF8String(ref offset);
        }

        public int CRSIndex { get { return crix; } }
        public CoordinateReferenceSystemType CRSType { get { return crst; } }
        public CoordinateSystemType CoordinateSystemType { get { return csty; } }
        public string CRSName { get { return crnm; } }
        public string CRSIdentifier { get { return crsi; } }
        public CoordinateReferenceSystemSource CRSSource { get { return crss; } }
        public string CRSSourceInformation { get { return scri; } }

        public List<S101CoordinateSystemAxisField> AxisFields { get; } = new List<S101CoordinateSystemAxisField>();

        public List<S101VerticalDatumField> VerticalDatumFields { get; } = new List<S101VerticalDatumField>();
    }
}
