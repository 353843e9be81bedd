/*
 * Two letter-named enums with display labels: one names areas by country and roman numeral, and
 * one names message types. In both, each member's value equals its letter's offset from A, which
 * is 0.
 */
using Drasavo.IO.NMEA.AlarmHandling;

namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// Values run 0 to 20 with no gaps, and each label's roman numeral is the value plus one: H is
    /// 7 and reads India (VIII), and U is 20 and reads XXI.
    /// </summary>
    public enum NavArea
    {
        [EnumDisplayString(DisplayString = "United Kingdom (I)")]
        A,
        [EnumDisplayString(DisplayString = "France (II)")]
        B,
        [EnumDisplayString(DisplayString = "Spain (III)")]
        C,
        [EnumDisplayString(DisplayString = "USA Atlantic (IV)")]
        D,
        [EnumDisplayString(DisplayString = "Brazil (V)")]
        E,
        [EnumDisplayString(DisplayString = "Argentina (VI)")]
        F,
        [EnumDisplayString(DisplayString = "South Africa (VII)")]
        G,
        [EnumDisplayString(DisplayString = "India (VIII)")]
        H,
        [EnumDisplayString(DisplayString = "Pakistan (IX)")]
        I,
        [EnumDisplayString(DisplayString = "Austrailia (X)")]
        J,
        [EnumDisplayString(DisplayString = "Japan (XI)")]
        K,
        [EnumDisplayString(DisplayString = "USA Pacific (XII)")]
        L,
        [EnumDisplayString(DisplayString = "Russian Federation (XIII)")]
        M,
        [EnumDisplayString(DisplayString = "New Zealand (XIV)")]
        N,
        [EnumDisplayString(DisplayString = "Chile (XV)")]
        O,
        [EnumDisplayString(DisplayString = "Peru (XVI)")]
        P,
        [EnumDisplayString(DisplayString = "Canada (XVII)")]
        Q,
        [EnumDisplayString(DisplayString = "Canada (XVIII)")]
        R,
        [EnumDisplayString(DisplayString = "Norway (XIX)")]
        S,
        [EnumDisplayString(DisplayString = "Russian Federation (XX)")]
        T,
        [EnumDisplayString(DisplayString = "Russian Federation (XXI)")]
        U
    }

    /// <summary>
    /// The explicit J = 9 and V = 21 keep every value equal to the letter's offset from A. As a
    /// result I (8) and M through U (12 to 20) have no member, and casting 8 gives an unnamed
    /// value.
    /// </summary>
    public enum NavTextType
    {
        [EnumDisplayString(DisplayString = "Nav Warnings")]
        A,
        [EnumDisplayString(DisplayString = "Meteorological Warnings")]
        B,
        [EnumDisplayString(DisplayString = "Ice Reports")]
        C,
        [EnumDisplayString(DisplayString = "SAR, Piracy, Tsunami, Other natrual phenomenom")]
        D,
        [EnumDisplayString(DisplayString = "Meteorologocal Forecasts")]
        E,
        [EnumDisplayString(DisplayString = "Pilot VTS services")]
        F,
        [EnumDisplayString(DisplayString = "AIS service message")]
        G,
        [EnumDisplayString(DisplayString = "Loran message")]
        H,
        [EnumDisplayString(DisplayString = "GNSS message")]
        J = 9,
        [EnumDisplayString(DisplayString = "Other electronic nav aid message")]
        K,
        [EnumDisplayString(DisplayString = "Other nav warnings additional to A")]
        L,
            
        [EnumDisplayString(DisplayString = "Notice to fishermen (US Only)")]
        V = 21,
        [EnumDisplayString(DisplayString = "Environmental (US only)")]
        W,
        [EnumDisplayString(DisplayString = "Special service allocation by IMP Navtex panel")]
        X,
        /// <summary>
        /// X and Y carry the same label, so the text alone does not tell them apart.
        /// </summary>
        [EnumDisplayString(DisplayString = "Special service allocation by IMP Navtex panel")]
        Y,
        [EnumDisplayString(DisplayString = "No message in hand")]
        Z
    }

 
}
