namespace WombatLegacy.Crf
{
    /// <summary>
    /// The file definition for the CRF file format
    /// </summary>
    /// <remarks>The ordering must not be changed!</remarks>
    public enum CRFFileFields
    {
        /// <summary>
        /// Color name
        /// </summary>
        ColorName = 0,
        /// <summary>
        /// Color ID
        /// </summary>
        ColorId,
        /// <summary>
        /// Color use
        /// </summary>
        Use,
        /// <summary>
        /// The Type
        /// </summary>
        Type,
        /// <summary>
        /// The sheen
        /// </summary>
        Sheen,
        /// <summary>
        /// The quality level and/or production line
        /// </summary>
        QualityProductLine,
        /// <summary>
        /// The size of the can
        /// </summary>
        CanSizeCode,
        /// <summary>
        /// Name of paint base
        /// </summary>
        BaseName,
        /// <summary>
        /// 1st Colorant collorant name
        /// </summary>
        Colorant1Name,
        /// <summary>
        /// 1st Colorant counted in ounces
        /// </summary>
        Ounces1,
        /// <summary>
        /// 1st Colorant counted in shots
        /// </summary>
        Shots1,
        /// <summary>
        /// 1st Colorant counted in half shots
        /// </summary>
        HalfShots1,
        /// <summary>
        /// 1st Colorant counted in quarter shots where available
        /// </summary>
        QuarterShots1,
        /// <summary>
        /// 2nd colorant name, leave blank if quantity below
        /// </summary>
        Colorant2Name,
        /// <summary>
        /// 2nd colorant in ounces
        /// </summary>
        Ounces2,
        /// <summary>
        /// 2nd colorant in shots
        /// </summary>
        Shots2,
        /// <summary>
        /// 2nd colorant in half-shots
        /// </summary>
        HalfShots2,
        /// <summary>
        /// 2nd colorant in quarters-shots
        /// </summary>
        QuarterShots2,
        /// <summary>
        /// 3rd color name
        /// </summary>
        Colorant3Name,
        /// <summary>
        /// 3rd color in ounces
        /// </summary>
        Ounces3,
        /// <summary>
        /// 3rd color in shots
        /// </summary>
        Shots3,
        /// <summary>
        /// 3rd color in half-shots
        /// </summary>
        HalfShots3,
        /// <summary>
        /// 3rd color in quarter-shots
        /// </summary>
        QuarterShots3,
        /// <summary>
        /// 4th color name
        /// </summary>
        Colorant4Name,
        /// <summary>
        /// 4th color in ounces
        /// </summary>
        Ounces4,
        /// <summary>
        /// 4th color in shots
        /// </summary>
        Shots4,
        /// <summary>
        /// 4th color in half-shots
        /// </summary>
        HalfShots4,
        /// <summary>
        /// 4th color in quarter-shots
        /// </summary>
        QuarterShots4,
        /// <summary>
        /// 5th color name
        /// </summary>
        Colorant5Name,
        /// <summary>
        /// 5th color in ounces
        /// </summary>
        Ounces5,
        /// <summary>
        /// 5th color in shots
        /// </summary>
        Shots5,
        /// <summary>
        /// 5th color in half-shots
        /// </summary>
        HalfShots5,
        /// <summary>
        /// 5th color in quarter-shots
        /// </summary>
        QuarterShots5,
        /// <summary>
        /// 6th color name
        /// </summary>
        Colorant6Name,
        /// <summary>
        /// 6th color in ounces
        /// </summary>
        Ounces6,
        /// <summary>
        /// 6th color in shots
        /// </summary>
        Shots6,
        /// <summary>
        /// 6th color in half-shots
        /// </summary>
        HalfShots6,
        /// <summary>
        /// 6th color in quarter-shots
        /// </summary>
        QuarterShots6,
        /// <summary>
        /// 7th color name
        /// </summary>
        Colorant7Name,
        /// <summary>
        /// 7th color in ounces
        /// </summary>
        Ounces7,
        /// <summary>
        /// 7th color in shots
        /// </summary>
        Shots7,
        /// <summary>
        /// 7th color in half-shots
        /// </summary>
        HalfShots7,
        /// <summary>
        /// 7th color in quarter-shots
        /// </summary>
        QuarterShots7,

        /// <summary>
        /// FAN Deck Bit Mask: denotes which cans should be included in the integrated
        /// FAN deck; if this field is not present an FD will be created with all cans
        /// </summary>
        AvailableCanBitMask
    }
}
