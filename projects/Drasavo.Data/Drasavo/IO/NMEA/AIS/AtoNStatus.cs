/*
 * Names the status values an aid to navigation can report and gives each one a display string
 * through EnumDisplayString, so text shown to users comes from the attribute rather than the
 * member name. The members fall into groups. Racon states sit at 0xE0–0xE6 and light states at
 * 0xE8–0xEE, each rising in steps of two. The movement members come next, and the heading members
 * COG_000 to COG_315 sit at 0xB0–0xBE.
 */
using Drasavo.Data.Utils;
using Quamero.Data.Utils;
using System;

namespace Drasavo.IO.NMEA.AIS
{
    public enum AtoNStatus
    {
        [EnumDisplayString(DisplayString = "No Racon")]
        NoRacon = 0xE0, //224 racon not installed 0x00E0
        [EnumDisplayString(DisplayString = "Not Monitored")]
        NotMonitored = 0xE2, //226  racon installed;not monitored 
        [EnumDisplayString(DisplayString = "Operational")]
        Operational = 0xE4,  // 228//racon operational;monitored
        [EnumDisplayString(DisplayString = "Racon Error")]
        RaconError = 0xE6, // 230 //racon error monitored

        [EnumDisplayString(DisplayString = "No light")]
        NoLight = 0xE8, //232//no light
        [EnumDisplayString(DisplayString = "Light ON")]
        LightOn = 0xEA, //234//light on
        [EnumDisplayString(DisplayString = "Light OFF")]
        LightOFF = 0xEC, //236//light off
        [EnumDisplayString(DisplayString = "Light Error")]
        LightError = 0xEE, //238

        /// <summary>
        /// The display string differs from the member name, so a lookup by text must use "No
        /// Information".
        /// </summary>
        [EnumDisplayString(DisplayString = "No Information")]
        NotAvailable = 0xA0,

        [EnumDisplayString(DisplayString = "Free Floating Area")]
        FreeFloatingArea = 0xA2,
        [EnumDisplayString(DisplayString = "Free Floating Object")]
        FreeFloatingObject = 0x66C,

        [EnumDisplayString(DisplayString = "Moves as Defined Object")]
        MovesAsDefinedObject = 0x682,

        [EnumDisplayString(DisplayString = "Moves as Defined Area")]
        MovesAsDefinedArea = 0xA8,
        [EnumDisplayString(DisplayString = "Tethered from Watercraft")]
        TetheredFromWatercraft = 0xAA,
        [EnumDisplayString(DisplayString = "Self-propelled")]
        SelfPropelled = 0xAE,


        /// <summary>
        /// Each heading member's display string is its bearing written with three digits, and the
        /// bearings are 45 degrees apart.
        /// </summary>
        [EnumDisplayString(DisplayString = "000")]
        COG_000 = 0xB0,
        [EnumDisplayString(DisplayString = "045")]
        COG_045 = 0xB2,
        [EnumDisplayString(DisplayString = "090")]
        COG_090 = 0xB4,
        [EnumDisplayString(DisplayString = "135")]
        COG_135 = 0xB6,
        [EnumDisplayString(DisplayString = "180")]
        COG_180 = 0xB8,
        [EnumDisplayString(DisplayString = "225")]
        COG_225 = 0xBA,
        [EnumDisplayString(DisplayString = "270")]
        COG_270 = 0xBC,
        [EnumDisplayString(DisplayString = "315")]
        COG_315 = 0xBE
    }
}
