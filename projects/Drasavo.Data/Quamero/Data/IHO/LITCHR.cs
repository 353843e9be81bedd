using Quamero.Data.Utils;

namespace Quamero.Data.IHO
{
    /// <summary>
    /// Enum field for the ENC or S-57 LITCHR attribute.
    /// For information on the light phases that make up the most characteristic part of a light rhythm see S-32.
    /// </summary>
    public enum LITCHR
    {
        /// <summary>
        /// Unknown value for the LITCHR field.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        /// <summary>
        /// Fixed.
        /// </summary>
        [EnumDisplayString(DisplayString = "Fixed")]
        Fixed = 1,
        
        /// <summary>
        /// Flashing.
        /// </summary>
        [EnumDisplayString(DisplayString = "Flashing")]
        Flashing = 2,
        
        /// <summary>
        /// Long-flashing.
        /// </summary>
        [EnumDisplayString(DisplayString = "Long-flashing")]
        LongFlashing = 3,
        
        /// <summary>
        /// Quick-flashing.
        /// </summary>
        [EnumDisplayString(DisplayString = "Quick-flashing")]
        QuickFlashing = 4,
        
        /// <summary>
        /// Very quick-flashing.
        /// </summary>
        [EnumDisplayString(DisplayString = "Very quick-flashing")]
        VeryQuickFlashing = 5,
        
        /// <summary>
        /// Ultra quick-flashing.
        /// </summary>
        [EnumDisplayString(DisplayString = "Ultra quick-flashing")]
        UltraQuickFlashing = 6,
        
        /// <summary>
        /// Isophased.
        /// </summary>
        [EnumDisplayString(DisplayString = "Isophased")]
        Isophased = 7,
        
        /// <summary>
        /// Occulting.
        /// </summary>
        [EnumDisplayString(DisplayString = "Occulting")]
        Occulting = 8,
        
        /// <summary>
        /// Interrupted quick-flashing.
        /// </summary>
        [EnumDisplayString(DisplayString = "Interrupted quick-flashing")]
        InterruptedQuickFlashing = 9,
        
        /// <summary>
        /// Interrupted very quick-flashing.
        /// </summary>
        [EnumDisplayString(DisplayString = "Interrupted very quick-flashing")]
        InterruptedVeryQuickFlashing = 10,
        
        /// <summary>
        /// Interrupted ultra quick-flashing.
        /// </summary>
        [EnumDisplayString(DisplayString = "Interrupted ultra quick-flashing")]
        InterruptedUltraQuickFlashing = 11,
        
        /// <summary>
        /// Morse.
        // New Morse code is from ITU-R M.1170 "Morse Code and Numerals".
        /// </summary>
        [EnumDisplayString(DisplayString = "Morse")]
        Morse = 12,
        
        /// <summary>
        /// Fixed plus flashing. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Fixed/flash")]
        FixedFlash = 13,
        
        /// <summary>
        /// Flashing plus long-flashing. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Flash/long-flash")]
        FlashLongFlash = 14,
        
        /// <summary>
        /// Occulting plus flashing. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Occulting/flash")]
        OccultingFlash = 15,
        
        /// <summary>
        /// Fixed plus long-flashing. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Fixed/long-flash")]
        FixedLongFlash = 16,
        
        /// <summary>
        /// Occulting alternating. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Occulting alternating")]
        OccultingAlternating = 17,
        
        /// <summary>
        /// Long-flash alternating. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Long-flash alternating")]
        LongFlashAlternating = 18,
        
        /// <summary>
        /// Flash alternating. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Flash alternating")]
        FlashAlternating = 19,
        
        /// <summary>
        /// Group alternating. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Group alternating")]
        GroupAlternating = 20,
        
        /// <summary>
        /// Two fixed (vertical). 
        /// </summary>
        [EnumDisplayString(DisplayString = "Two fixed (vertical)")]
        TwoFixedVertical = 21,
        
        /// <summary>
        /// Two fixed (horizontal).
        /// </summary>
        [EnumDisplayString(DisplayString = "Two fixed (horizontal)")]
        TwoFixedHorizontal = 22,
        
        /// <summary>
        /// Three fixed (vertical).
        /// </summary>
        [EnumDisplayString(DisplayString = "Three fixed (vertical)")]
        ThreeFixedVertical = 23,
        
        /// <summary>
        /// Three fixed (horizontal).
        /// </summary>
        [EnumDisplayString(DisplayString = "Three fixed (horizontal)")]
        ThreeFixedHorizontal = 24,
        
        /// <summary>
        /// Quick-flash plus long-flash. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Quick-flash plus long-flash")]
        QuickFlashPlusLongFlash = 25,
        
        /// <summary>
        /// Very quick-flash plus long-flash. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Very-quick-flash plus long-flash")]
        VeryQuickFlashPlusLongFlash = 26,
        
        /// <summary>
        /// Ultra quick-flash plus long-flash. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Ultra-quick-flash plus long-flash")]
        UltraQuickFlashPlusLongFlash = 27,
        
        /// <summary>
        /// Alternating.
        /// </summary>
        [EnumDisplayString(DisplayString = "Alternating")]
        Alternating = 28,
        
        /// <summary>
        /// Fixed and alternating flashing.
        /// </summary>
        [EnumDisplayString(DisplayString = "Fixed and alternating flashing")]
        FixedAndAlternatingFlashing = 29,

        // --- other names the parts use for these codes
        [EnumDisplayString(DisplayString = "Alternating")]
        ALTERNATING = Alternating,
        [EnumDisplayString(DisplayString = "Fixed")]
        FIXED = Fixed,
        [EnumDisplayString(DisplayString = "Fixed/flash")]
        FIXED_FLASH = FixedFlash,
        [EnumDisplayString(DisplayString = "Fixed/long-flash")]
        FIXED_LONG_FLASH = FixedLongFlash,
        [EnumDisplayString(DisplayString = "Flashing")]
        FLASHING = Flashing,
        [EnumDisplayString(DisplayString = "Flash/long-flash")]
        FLASH_LONG_FLASH = FlashLongFlash,
        [EnumDisplayString(DisplayString = "Isophased")]
        ISOPHASED = Isophased,
        [EnumDisplayString(DisplayString = "Long-flashing")]
        LONG_FLASHING = LongFlashing,
        [EnumDisplayString(DisplayString = "Morse")]
        MORSE = Morse,
        [EnumDisplayString(DisplayString = "Occulting")]
        OCCULTING = Occulting,
        [EnumDisplayString(DisplayString = "Occulting/flash")]
        OCCULTING_FLASH = OccultingFlash,
        [EnumDisplayString(DisplayString = "Three fixed (horizontal)")]
        THREE_FIXED_HORIZONTAL = ThreeFixedHorizontal,
        [EnumDisplayString(DisplayString = "Three fixed (vertical)")]
        THREE_FIXED_VERTICAL = ThreeFixedVertical,
        [EnumDisplayString(DisplayString = "Two fixed (horizontal)")]
        TWO_FIXED_HORIZONTAL = TwoFixedHorizontal,
        [EnumDisplayString(DisplayString = "Two fixed (vertical)")]
        TWO_FIXED_VERTICAL = TwoFixedVertical,
        [EnumDisplayString(DisplayString = "Flash alternating")]
        ALTERNATING_FLASH = FlashAlternating,
        [EnumDisplayString(DisplayString = "Group alternating")]
        ALTERNATING_GROUP = GroupAlternating,
        [EnumDisplayString(DisplayString = "Long-flash alternating")]
        ALTERNATING_LONG_FLASH = LongFlashAlternating,
        [EnumDisplayString(DisplayString = "Occulting alternating")]
        ALTERNATING_OCCULTING = OccultingAlternating,
        [EnumDisplayString(DisplayString = "Fixed and alternating flashing")]
        FIXED_ALTERNATING_FLASH = FixedAndAlternatingFlashing,
        [EnumDisplayString(DisplayString = "Quick-flashing")]
        QUICK = QuickFlashing,
        [EnumDisplayString(DisplayString = "Very quick-flashing")]
        VERY_QUICK = VeryQuickFlashing,
        [EnumDisplayString(DisplayString = "Ultra quick-flashing")]
        ULTRA_QUICK = UltraQuickFlashing,
        [EnumDisplayString(DisplayString = "Interrupted quick-flashing")]
        INTERRUPTED_QUICK = InterruptedQuickFlashing,
        [EnumDisplayString(DisplayString = "Interrupted very quick-flashing")]
        INTERRUPTED_VERY_QUICK = InterruptedVeryQuickFlashing,
        [EnumDisplayString(DisplayString = "Interrupted ultra quick-flashing")]
        INTERRUPTED_ULTRA_QUICK = InterruptedUltraQuickFlashing,
        [EnumDisplayString(DisplayString = "Quick-flash plus long-flash")]
        QUICK_LONG_FLASH = QuickFlashPlusLongFlash,
        [EnumDisplayString(DisplayString = "Very-quick-flash plus long-flash")]
        VERY_QUICK_LONG_FLASH = VeryQuickFlashPlusLongFlash,
        [EnumDisplayString(DisplayString = "Ultra-quick-flash plus long-flash")]
        ULTRA_QUICK_LONG_FLASH = UltraQuickFlashPlusLongFlash,
        [EnumDisplayString(DisplayString = "Unset")]
        NONE = Unset,
    }
}
