namespace Drasavo.IO.NMEA
{
    /// <summary>
    /// The NmeaSensor enumeration class listing various sensors that may be connected
    /// </summary>
    public enum NmeaSensor
    {
        /// <summary>
        /// Values are spaced in steps of ten so codes can be inserted between existing sensors;
        /// unKnown is 9000, not zero, so a zero default is not a valid sensor.
        /// </summary>
        unKnown = 9000,
        GNSS = 9010,
        Gyro = 9020,
        AIS = 9030,
        ARPA = 9040,
        SpeedLog = 9050,
        Anemometer = 9060,
        EchoSounder = 9070,
        AutoPilot = 9080,
        CAM = 9090,
        BAM = 9100,
        GNSS2 = 9210,
        RTE = 9220,
        MultiPlex = 9400,
        MultiPlex2 = 9410,
        NavTex = 9600
    }
}
