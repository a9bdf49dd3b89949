namespace WombatLegacy.Printer
{
    /// <summary>
    /// Label Template Utility
    /// </summary>
    public interface ILabelTemplateUtility
    {
        /// <summary>
        /// Determines whether is custom label visible.
        /// </summary>
        /// <param name="labelType">Type of the label.</param>
        /// <returns>
        /// Whether the custom label is visible
        /// </returns>
        bool IsCustomLabelVisible(ELabelTemplateType labelType);

        /// <summary>
        /// Gets the size of the label.
        /// </summary>
        /// <param name="labelTemplateType">Type of the label template.</param>
        /// <returns>The label size</returns>
        string GetLabelSize(ELabelTemplateType labelTemplateType);

        /// <summary>
        /// Gets the label format based on the printer language string
        /// </summary>
        /// <param name="printerSettings">The printer Settings.</param>
        /// <returns>The label template string</returns>
        string GetLabelFormat(IPrinterSettings printerSettings);
    }
}
