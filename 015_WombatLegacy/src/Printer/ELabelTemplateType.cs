namespace WombatLegacy.Printer
{
    /// <summary>
    /// Label Template Type
    /// </summary>
    public enum ELabelTemplateType
    {
        /// <summary>
        /// Narrow Custom
        /// </summary>
        NarrowCustom,

        /// <summary>
        /// Narrow Standard
        /// </summary>
        NarrowStandard,

        /// <summary>
        /// Rounded Landscape
        /// </summary>
        RoundedLandscape,

        /// <summary>
        /// Rounded Portrait
        /// </summary>
        RoundedPortrait,

        /// <summary>
        /// Wide Portrait
        /// </summary>
        WidePortrait,

        /// <summary>
        /// Wide Standard
        /// </summary>
        WideStandard,

        /// <summary>
        /// The old "Custom" line type, before it was localized to Narrow/Wide Custom
        /// </summary>
        Custom
    }
}
