using Quamero.Data.Utils;

namespace Quamero.Data.IHO
{
    /// <summary>
    /// The enum field for the IHO S-101 PRODCT attribute.
    /// </summary>
    public enum PRODCT
    {
        /// <summary>
        /// Value represents an unset or unknown value.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        /// <summary>
        /// Oil.
        /// </summary>
        [EnumDisplayString(DisplayString = "Oil")]
        Oil = 1,
        /// <summary>
        /// Gas. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Gas")]
        Gas = 2,
        /// <summary>
        /// Water. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Water")]
        Water = 3,
        /// <summary>
        /// Stone. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Stone")]
        Stone = 4,
        /// <summary>
        /// Coal. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Coal")]
        Coal = 5,
        /// <summary>
        /// Ore. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Ore")]
        Ore = 6,
        /// <summary>
        /// Chemicals. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Chemicals")]
        Chemicals = 7,
        /// <summary>
        /// Drinking water. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Drinking water")]
        DrinkingWater = 8,
        /// <summary>
        /// Milk. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Milk")]
        Milk = 9,
        /// <summary>
        /// Bauxite. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Bauxite")]
        Bauxite = 10,
        /// <summary>
        /// Coke. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Coke")]
        Coke = 11,
        /// <summary>
        /// Iron ingots. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Iron ingots")]
        IronIngots = 12,
        /// <summary>
        /// Salt. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Salt")]
        Salt = 13,
        /// <summary>
        /// Sand. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Sand")]
        Sand = 14,
        /// <summary>
        /// Timber. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Timber")]
        Timber = 15,
        /// <summary>
        /// Sawdust/wood chips. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Sawdust/wood chips")]
        SawdustWoodChips = 16,
        /// <summary>
        /// Scrap metal. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Scrap metal")]
        ScrapMetal = 17,
        /// <summary>
        /// Liquified natural gas (LNG). 
        /// </summary>
        [EnumDisplayString(DisplayString = "Liquified natural gas (LNG)")]
        LiquifiedNaturalGas = 18,
        /// <summary>
        /// Liquified petroleum gas (LPG). 
        /// </summary>
        [EnumDisplayString(DisplayString = "Liquified petroleum gas (LPG)")]
        LiquifiedPetroleumGas = 19,
        /// <summary>
        /// Wine. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Wine")]
        Wine = 20,
        /// <summary>
        /// Cement. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Cement")]
        Cement = 21,
        /// <summary>
        /// Grain.
        /// </summary>
        [EnumDisplayString(DisplayString = "Grain")]
        Grain = 22
    }
}
