/*
 * Holds one shared, read-only description for each S-57 field, which the encoders write into their
 * data descriptive records. Each description carries a field control kind, the tag, a readable
 * name, the subfield labels joined by '!', and an ISO 8211 format string with entries matching the
 * labels. Labels starting with '*' mark a repeating group, and those fields use the Multi control
 * kinds. All other fields use LinearMixed.
 */
namespace Drasavo.Data.S57
{
    public static class DDRFields
    {
        public static readonly S57DDRFieldControl CATD = new S57DDRFieldControl(FieldControls.LinearMixed,
            "CATD", "Catalog Directory field",
            "RCNM!RCID!FILE!LFIL!VOLM!IMPL!SLAT!WLON!NLAT!ELON!CRCS!COMT",
            "(A(2),I(10),3A,A(3),4R,2A)");

        /// <summary>
        /// The formats must cover every label. A leading number repeats an entry, so b11, b14,
        /// 2b11, 3A, 2A(8), R(4), b11, 2A, b11, b12, A expands to 1+1+2+3+2+1+1+2+1+1+1 = 16
        /// entries for the 16 labels.
        /// </summary>
        public static readonly S57DDRFieldControl DSID = new S57DDRFieldControl(FieldControls.LinearMixed,
            "DSID", "Data set identification field",
            "RCNM!RCID!EXPP!INTU!DSNM!EDTN!UPDN!UADT!ISDT!STED!PRSP!PSDN!PRED!PROF!AGEN!COMT",
            "(b11,b14,2b11,3A,2A(8),R(4),b11,2A,b11,b12,A)");

        public static readonly S57DDRFieldControl DSSI = new S57DDRFieldControl(FieldControls.LinearMixed,
            "DSSI", "Data set structure information field",
            "DSTR!AALL!NALL!NOMR!NOCR!NOGR!NOLR!NOIN!NOCN!NOED!NOFA",
            "(3b11,8b14)");

        public static readonly S57DDRFieldControl DSPM = new S57DDRFieldControl(FieldControls.LinearMixed,
            "DSPM", "Data set parameter field",
            "RCNM!RCID!HDAT!VDAT!SDAT!CSCL!DUNI!HUNI!PUNI!COUN!COMF!SOMF!COMT",
            "(b11,b14,3b11,b14,4b11,2b14,A)");

        /// <summary>
        /// b11, b12 and b14 are unsigned binary integers of 1, 2 and 4 bytes, so a VRID field holds
        /// 1+4+2+1 = 8 bytes.
        /// </summary>
        public static readonly S57DDRFieldControl VRID = new S57DDRFieldControl(FieldControls.LinearMixed,
            "VRID", "Vector record identifier field",
            "RCNM!RCID!RVER!RUIN",
            "(b11,b14,b12,b11)");

        public static readonly S57DDRFieldControl ATTV = new S57DDRFieldControl(FieldControls.MultiMixed,
            "ATTV", "Vector record attribute field",
            "*ATTL!ATVL",
            "(b12,A)");

        public static readonly S57DDRFieldControl VRPC = new S57DDRFieldControl(FieldControls.LinearMixed,
            "VRPC", "Vector Record Pointer Control field",
            "VPUI!VPIX!NVPT",
            "(b11,2b12)");

        /// <summary>
        /// B(40) is a 40-bit (5-byte) bit field holding a record name, so each VRPT pointer takes 5
        /// + 4 = 9 bytes.
        /// </summary>
        public static readonly S57DDRFieldControl VRPT = new S57DDRFieldControl(FieldControls.MultiMixed,
            "VRPT", "Vector record pointer field",
            "*NAME!ORNT!USAG!TOPI!MASK",
            "(B(40),4b11)");

        public static readonly S57DDRFieldControl SGCC = new S57DDRFieldControl(FieldControls.LinearMixed,
            "SGCC", "Coordinate Control field",
            "CCUI!CCIX!CCNC",
            "(b11,2b12)");

        /// <summary>
        /// b24 is a signed 4-byte integer, so each coordinate pair takes 8 bytes.
        /// </summary>
        public static readonly S57DDRFieldControl SG2D = new S57DDRFieldControl(FieldControls.MultiBinary,
            "SG2D", "2-D coordinate field",
            "*YCOO!XCOO",
            "(2b24)");

        public static readonly S57DDRFieldControl SG3D = new S57DDRFieldControl(FieldControls.MultiBinary,
            "SG3D", "3-D coordinate (sounding array) field",
            "*YCOO!XCOO!VE3D",
            "(3b24)");

        /// <summary>
        /// This 12-byte layout is what S57FeatureRecordIdentifierField reads back, starting PRIM at
        /// byte offset 5, after the 1-byte RCNM and 4-byte RCID.
        /// </summary>
        public static readonly S57DDRFieldControl FRID = new S57DDRFieldControl(FieldControls.LinearMixed,
            "FRID", "Feature record identifier field",
            "RCNM!RCID!PRIM!GRUP!OBJL!RVER!RUIN",
            "(b11,b14,2b11,2b12,b11)");

        /// <summary>
        /// FOID packs 2 + 4 + 2 = 8 bytes, the same size as the B(64) long name in FFPT pointers.
        /// </summary>
        public static readonly S57DDRFieldControl FOID = new S57DDRFieldControl(FieldControls.LinearMixed,
            "FOID", "Feature object identifier field",
            "AGEN!FIDN!FIDS",
            "(b12,b14,b12)");

        /// <summary>
        /// Unlike ATTV, the feature attribute fields use the MultiMixed8859 control kind.
        /// </summary>
        public static readonly S57DDRFieldControl ATTF = new S57DDRFieldControl(FieldControls.MultiMixed8859,
            "ATTF", "Feature record attribute field",
            "*ATTL!ATVL",
            "(b12,A)");

        public static readonly S57DDRFieldControl NATF = new S57DDRFieldControl(FieldControls.MultiMixed8859,
            "NATF", "Feature record national attribute field",
            "*ATTL!ATVL",
            "(b12,A)");

        public static readonly S57DDRFieldControl FFPC = new S57DDRFieldControl(FieldControls.LinearMixed,
            "FFPC", "Feature record to feature object pointer control field",
            "FFUI!FFIX!NFPT",
            "(b11,2b12)");

        public static readonly S57DDRFieldControl FFPT = new S57DDRFieldControl(FieldControls.MultiMixed,
            "FFPT", "Feature record to feature object pointer field",
            "*LNAM!RIND!COMT",
            "(B(64),b11,A)");

        public static readonly S57DDRFieldControl FSPC = new S57DDRFieldControl(FieldControls.LinearMixed,
            "FSPC", "Feature record to spatial record pointer control field",
            "FSUI!FSIX!NSPT",
            "(b11,2b12)");

        /// <summary>
        /// Each FSPT pointer is 5 + 3 = 8 bytes. This is the fixed size the spatial pointer field
        /// class divides the field length by.
        /// </summary>
        public static readonly S57DDRFieldControl FSPT = new S57DDRFieldControl(FieldControls.MultiMixed,
            "FSPT", "Feature record to spatial record pointer field",
            "*NAME!ORNT!USAG!MASK",
            "(B(40),3b11)");
    }
}
