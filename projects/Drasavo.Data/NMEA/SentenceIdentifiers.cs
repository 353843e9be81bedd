namespace NMEA
{
    /// <summary>
    /// The three-letter formatter of a standard sentence (the letters after the talker).
    /// </summary>
    public enum SentenceIdentifiers
    {
        unknown,
        AAM, ACK, ACN, ALC, ALF, ALR, APB, ARC, BOD, BWC, BWR, BWW,
        DBK, DBS, DBT, DPT, DTM, EVE, GGA, GLL, GNS, GSA, GSV,
        HBT, HDG, HDM, HDT, HSC, MTW, MWD, MWV, NRM, NRX, NSR,
        OSD, RMB, RMC, ROT, RPM, RRT, RSA, RTE, TLL, TTM, THS,
        VBW, VDM, VDO, VHW, VLW, VSD, VTG, WPL, XTE, ZDA
    }
}
