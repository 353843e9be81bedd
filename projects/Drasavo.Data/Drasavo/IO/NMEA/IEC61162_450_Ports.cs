namespace Drasavo.IO.NMEA
{
    /// <summary>
    /// The IEC61162_450_Ports enum classs provides the IEC port list
    /// </summary>
    public enum IEC61162_450_Ports
    {
        /// <summary>
        /// Each member's value is the UDP port number used for that group; a cast to int gives the
        /// port to bind or send to.
        /// </summary>
        MISC = 60001,    
        TGTD = 60002,    
        SATD = 60003,    
        NAVD = 60004,    
        VDRD = 60005,    
        RCOM = 60006,    
        TIME = 60007,    
        PROP = 60008,    
        BAM1 = 60017,    
        BAM2 = 60018,    
        CAM1 = 60019,    
        CAM2 = 60020,
        SRP = 60056,
    }
}
