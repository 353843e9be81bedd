namespace Drasavo.Data.S52
{
    /// <summary>
    /// Brushes, also known as PatternFills
    /// see http://www.iho.int/iho_pubs/standard/S-52/Part_I_Annex_A_Apr_10.pdf
    /// </summary>
    public enum S52Brush
    {
        /// <summary>
        /// Member names match the S52 colour tokens, and order sets each value, so new members go
        /// at the end.
        /// </summary>
        ADINF,
        APLRT,
        ARPAT,
        BKAJ1,
        BKAJ2,
        CHBLK,
        CHWHT,
        CHGRD,
        CHGRF,
        CHBRN,
        CHGRN,
        CHRED,
        CHYLW,
        CHMGD,
        CHMGF,
        CHCOR,
        CSTLN,
        CURSR,
        DEPDW,
        DEPMD,
        DEPMS,
        DEPVS,
        DEPIT,
        DEPSC,
        DEPCN,
        DNGHL,
        ISDNG,
        LANDA,
        LANDF,
        LITRD,
        LITGN,
        LITYW,
        NINFO,
        NODTA,
        OUTLW,
        OUTLL,
        PLRTE,
        PSTRK,
        RADHI,
        RADLO,
        RESBL,
        RESGR,
        /// <summary>
        /// RES01 to RES03 have no separate value gap from RESGR; they continue in sequence after
        /// it.
        /// </summary>
        RES01,// follows RESG in full range
        RES02,// follows RES01 in full range
        RES03,// follows RES02 in full range
        SCLBR,
        SNDG1,
        SNDG2,
        SHIPS,
        SYTRK,
        TRFCD,
        TRFCF,
        TRNSP,
        UIBCK,
        UIBDR,
        UIAFD,
        UIAFF,
        UINFD,
        UINFF,
        UINFB,
        UINFG,
        UINFR,
        UINFM,
        UINFO,
        AIOBL,

        /* Additional patterns added by us */
        JGHIGHLIGHTED,
        JGSELECTED,

        /* Used by the globe adorners (026 AdornerHelper) */
        CURST_g,
        NODTA_g,
        CHBRD,

        /* Used by 029's conditional procedures, highlights and light presenters */
        RED_2,
        GREEN_2,
        DEEP_YELLOW,
        BROWN,
        YELLOW,
        ORANGE,
        HLIGHT,
        SECTR1,

        /* Used by the 030 adorners */
        Black,
        CHGBD,
        DALIT,
        FAIRWY,
        GREYS,
        HRBBL,
        ROUTE4,
        SAFEA,
        SCITL,
        GREEN,
        SILVR,
        // Colour keys the 007 layers name (piracy attempts, MARPOL zones); a key the theme lacks draws no fill
        DNGHL1,
        SBDARE09,
        KELPRES12,
        CYANS65,
        MAGNTAS10,
        TRFCF90
    }
}
