using Quamero.Data.Utils;

namespace Quamero.Data.IHO
{
    /// <summary>
    /// The enum field for the IHO S-101 TECSOU attribute.
    /// </summary>
    public enum TECSOU
    {
        /// <summary>
        /// Unknown value for the TECSOU field.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        /// <summary>
        /// Found by echo-sounder. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Found by echo-sounder")]
        EchoSounder = 1,
        /// <summary>
        /// Found by side scan sonar. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Found by side scan sonar")]
        FoundBySideScanSonar = 2,
        /// <summary>
        /// Found by multi-beam. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Found by multi-beam")]
        MultiBeam = 3,
        /// <summary>
        /// Found by diver. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Found by diver")]
        Diver = 4,
        /// <summary>
        /// Found by lead-line. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Found by lead-line")]
        LeadLine = 5,
        /// <summary>
        /// Swept by wire-drag. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Swept by wire-drag")]
        SweptByWireDrag = 6,
        /// <summary>
        /// Found by laser. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Found by laser")]
        Laser = 7,
        /// <summary>
        /// Swept by vertical acoustic system. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Swept by vertical acoustic system")]
        VerticalAcousticSystem = 8,
        /// <summary>
        /// Found by electromagnetic sensor. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Found by electromagnetic sensor")]
        ElectromagneticSensor = 9,
        /// <summary>
        /// Photogrammetry. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Photogrammetry")]
        Photogrammetry = 10,
        /// <summary>
        /// Satellite imagery. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Satellite imagery")]
        SatelliteImagery = 11,
        /// <summary>
        /// Levelling. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Levelling")]
        Levelling = 12,
        /// <summary>
        /// Swept by side-scan sonar. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Swept by side-scan sonar")]
        SweptBySideScanSonar = 13,
        /// <summary>
        /// Computer generated. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Computer generated")]
        ComputerGenerated = 14,

        // --- other names the parts use for these codes
        [EnumDisplayString(DisplayString = "Found by echo-sounder")]
        ECHO_SOUNDER = EchoSounder,
        [EnumDisplayString(DisplayString = "Swept by wire-drag")]
        SWEEP = SweptByWireDrag,
    }
}
