namespace NMEA
{
    /// <summary>
    /// The two-letter talker of a standard sentence (the letters after '$'); P marks a
    /// proprietary sentence.
    /// </summary>
    public enum TalkerIdentifiers
    {
        unknown,
        AG, AI, AP, BN, CD, CR, CS, CT, CV, CX,
        DE, DF, EC, EI, EP, ER, GA, GB, GI, GL, GN, GP, GQ,
        HC, HE, HN, II, IN, LC, P, RA, SD, SN, SS, TI, TR, UP,
        VD, VM, VR, VW, WI, YX, ZA, ZC, ZQ, ZV
    }
}
