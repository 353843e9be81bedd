namespace Quamero.Data.IHO
{
    /// <summary>
    /// The S-101 lexical levels (1-5, 12 and 13) were introduced to define incremental levels of functionality starting with a data set that complies with CATZOC A1 survey quality, progressing to a data set containing full capabilities of S-101 levels providing tidal streams and additional depths.
    /// The data set should use the highest lexical level possible (highest number typically) that it can always represent the least complex objects, attributes and relationships.
    /// All S-101 levels are backwards compatible with S-57. 
    /// However, it should be noted that only the defined subset of CATZOC A1 data shall be converted to S-57 Edition 3.1.
    /// </summary>
    public enum LexicalLevel
    {
        /// <summary>
        /// ASCII (7-bit) level. S-57 lexical level 0.  
        /// Encoded in accordance with clause 5.4.1.2 of IHO S-57.
        /// </summary>
        ASCII = 0,

        /// <summary>
        /// ISO 8859 (8-bit) level. S-57 lexical level 1.  Encoded in accordance with clause 5.4.1.4 of IHO S-57.
        /// </summary>
        ISO8859 = 1,

        /// <summary>
        /// ISO 10646-1 (USC-2) level. S-57 lexical level 2.  Encoded in accordance with clause 5.4.1.3 of IHO S-57.
        /// </summary>
        UCS2 = 2,

        /// <summary>
        /// Maintenance management level. S-57 lexical level 10  - New lexical level created by S-101. An override to S-57 maintenance lexical level (Level 4). 
        /// Incorporates a subset of the data maintenance management features from Annex C, Part 1, clause 16 of the S-57 Appendix B.1 Ed. 3.1.0.
        /// 1)	New additional features and attributes.
        /// 2)	Provides the ability to use EditingInformationAssessment features and attributes in maintenance messages.
        /// 3)	Provides the ability to “chain” editing instruction messages together.
        /// 4)	Provides for the comprehensive detailing of the source of data.
        /// 5)	The intent of these changes is to improve the efficiency of the data maintenance process and make the maintenance instructions more specific.
        /// </summary>
        CM93_10 = 10,

        // --- other names the parts use
        L0 = ASCII,
        L1 = ISO8859,
        L2 = UCS2,
        Lex0 = ASCII,
        Lex1 = ISO8859,
        Lex10 = CM93_10
    }
}
