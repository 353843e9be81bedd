/*
 * Gives each four-letter field tag a consecutive code from 1 to 35, with Unknown at 0, and adds
 * aliases that reuse those codes under longer names.
 */
namespace Quamero.Data.IHO {
    public enum FieldTag {
        /// <summary>
        /// Unknown is 0, so default(FieldTag) and any uninitialised field both read as Unknown.
        /// </summary>
        Unknown = 0,
        DSID = 1,
        DSSI = 2,
        DSPM = 3,
        DSPR = 4,
        DSRC = 5,
        DSHT = 6,
        DSAC = 7,
        CATD = 8,
        CATX = 9,
        DDDF = 10,
        DDDR = 11,
        DDDI = 12,
        DDOM = 13,
        DDRF = 14,
        DDSI = 15,
        DDSC = 16,
        FRID = 17,
        FOID = 18,
        ATTF = 19,
        NATF = 20,
        FFPC = 21,
        FFPT = 22,
        FSPC = 23,
        FSPT = 24,
        VRID = 25,
        ATTV = 26,
        VRPC = 27,
        VRPT = 28,
        SGCC = 29,
        SG2D = 30,
        SG3D = 31,
        ARCC = 32,
        AR2D = 33,
        EL2D = 34,
        CT2D = 35,

        // --- other names the parts use for these codes
        FRID_FieldTag = FRID,
        FOID_FieldTag = FOID,
        ATTF_FieldTag = ATTF,
        NATF_FieldTag = NATF,
        FFPC_FieldTag = FFPC,
        FFPT_FieldTag = FFPT,
        FSPC_FieldTag = FSPC,
        FSPT_FieldTag = FSPT,
        /// <summary>
        /// Descriptive aliases cover FFPC, FSPC, VRPC and SGCC; each compares equal to the short
        /// tag it names.
        /// </summary>
        FeaturePointerControlField = FFPC,
        SpatialPointerControlField = FSPC,
        VectorPointerControlField = VRPC,
        CoordinateControlField = SGCC,
    };
}
