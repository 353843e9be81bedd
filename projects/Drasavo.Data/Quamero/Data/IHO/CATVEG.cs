/*
 * Gives each vegetation category code from 1 to 22 a member and a display label through
 * EnumDisplayString, with Unset at -1 outside that range. Area kinds such as grass or wood and
 * single-tree kinds from 13 to 22 share one flat list. Nothing in the type separates the two
 * groups, so a caller that needs the split has to test the numeric ranges itself.
 */
using Quamero.Data.Utils;

namespace Quamero.Data.IHO {
    public enum CATVEG {
        [EnumDisplayString (DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString (DisplayString = "Grass")]
        Grass = 1,
        [EnumDisplayString (DisplayString = "Paddy field")]
        PaddyField = 2,
        [EnumDisplayString (DisplayString = "Bush")]
        Bush = 3,
        [EnumDisplayString (DisplayString = "Deciduous wood")]
        DeciduousWood = 4,
        [EnumDisplayString (DisplayString = "Coniferous wood")]
        ConiferousWood = 5,
        [EnumDisplayString (DisplayString = "Wood in general (inc mixed wood)")]
        WoodInGeneral = 6,
        /// <summary>
        /// Mangroves (7) and MangroveTree (21) are separate codes, so a check for mangrove
        /// vegetation has to test both values.
        /// </summary>
        [EnumDisplayString (DisplayString = "Mangroves")]
        Mangroves = 7,
        [EnumDisplayString (DisplayString = "Park")]
        Park = 8,
        [EnumDisplayString (DisplayString = "Parkland")]
        Parkland = 9,
        [EnumDisplayString (DisplayString = "Mixed crops")]
        MixedCrops = 10,
        [EnumDisplayString (DisplayString = "Reed")]
        Reed = 11,
        [EnumDisplayString (DisplayString = "Moss")]
        Moss = 12,
        [EnumDisplayString (DisplayString = "Tree in general")]
        TreeInGeneral = 13,
        [EnumDisplayString (DisplayString = "Evergreen tree")]
        EvergreenTree = 14,
        [EnumDisplayString (DisplayString = "Coniferous tree")]
        ConiferousTree = 15,
        [EnumDisplayString (DisplayString = "Palm tree")]
        PalmTree = 16,
        [EnumDisplayString (DisplayString = "Nipa palm tree")]
        NipaPalmTree = 17,
        [EnumDisplayString (DisplayString = "Casuarina tree")]
        CasuarinaTree = 18,
        [EnumDisplayString (DisplayString = "Eucalypt tree")]
        EucalyptTree = 19,
        [EnumDisplayString (DisplayString = "Deciduous tree")]
        DeciduousTree = 20,
        [EnumDisplayString (DisplayString = "Mangrove tree")]
        MangroveTree = 21,
        /// <summary>
        /// Highest code, 22; larger integers cast without error but have no member.
        /// </summary>
        [EnumDisplayString (DisplayString = "Filao tree")]
        FilaoTree = 22
    }
}
