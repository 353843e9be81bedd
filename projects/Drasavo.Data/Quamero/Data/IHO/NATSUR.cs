using Quamero.Data.Utils;

namespace Quamero.Data.IHO
{
    /// <summary>
    /// The enum field for the IHO S-101 NATSUR attribute.
    /// </summary>
    public enum NATSUR
    {
        /// <summary>
        /// Unknown value for the NATSUR field.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,

        /// <summary>
        /// Mud. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Mud")]
        Mud = 1,
        /// <summary>
        /// Clay. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Clay")]
        Clay = 2,
        /// <summary>
        /// Silt. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Silt")]
        Silt = 3,
        /// <summary>
        /// Sand. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Sand")]
        Sand = 4,
        /// <summary>
        /// Stone. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Stone")]
        Stone = 5,
        /// <summary>
        /// Gravel. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Gravel")]
        Gravel = 6,
        /// <summary>
        /// Pebbles. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Pebbles")]
        Pebbles = 7,
        /// <summary>
        /// Cobbles. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Cobbles")]
        Cobbles = 8,
        /// <summary>
        /// Rock. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Rock")]
        Rock = 9,
        /// <summary>
        /// Marsh. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Marsh")]
        Marsh = 10,
        /// <summary>
        /// Lava. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Lava")]
        Lava = 11,
        /// <summary>
        /// Snow. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Snow")]
        Snow = 12,
        /// <summary>
        /// Ice. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Ice")]
        Ice = 13,
        /// <summary>
        /// Coral. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Coral")]
        Coral = 14,
        /// <summary>
        /// Swamp. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Swamp")]
        Swamp = 15,
        /// <summary>
        /// Bog/moor. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Bog/moor")]
        BogMoor = 16,
        /// <summary>
        /// Shells. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Shells")]
        Shells = 17,
        /// <summary>
        /// Boulder. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Boulder")]
        Boulder = 18
    }
}
