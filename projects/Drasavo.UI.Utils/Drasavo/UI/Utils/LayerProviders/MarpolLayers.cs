/*
 * Names the MARPOL overlay layers, each tagged with the label shown to users, which names the
 * annex it covers.
 */
using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.UI.Utils.LayerProviders
{
    public enum MarpolLayers
    {
        [EnumDisplayString(DisplayString = "Oil (Annex I)")]
        Oil,
        [EnumDisplayString(DisplayString = "Noxious Liquid (Annex II)")]
        NoxiousLiquid,
        [EnumDisplayString(DisplayString = "Sewage (Annex IV)")]
        Sewage,
        [EnumDisplayString(DisplayString = "Garbage (Annex V)")]
        Garbage,
        /// <summary>
        /// This member's name is an abbreviation, while its label spells out emission control
        /// areas.
        /// </summary>
        [EnumDisplayString(DisplayString = "Emission Control Areas (Annex VI)")]
        SECA
    }
}
