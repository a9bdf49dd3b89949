namespace WombatLegacy.Printer
{
    /// <summary>
    /// Printer Setttings
    /// </summary>
    public interface IPrinterSettings
    {
        /// <summary>
        /// Gets or sets the printer.
        /// </summary>
        /// <value>The printer.</value>
        string Printer { get; set; }

        /// <summary>
        /// Gets or sets the label template description.
        /// </summary>
        /// <value>The label template description.</value>
        string LabelTemplateDescription { get; set; }

        /// <summary>
        /// Gets or sets the type of the label template.
        /// </summary>
        /// <value>The type of the label template.</value>
        ELabelTemplateType LabelTemplateType { get; set; }

        /// <summary>
        /// Gets or sets the custom label title.
        /// </summary>
        /// <value>The custom label title.</value>
        string CustomLabelTitle { get; set; }

        /// <summary>
        /// Gets the label printer language.
        /// </summary>
        /// <value>The label printer language in string form.</value>
        string LabelPrinterLanguage { get; }

        /// <summary>
        /// Determines whether this instance is label format strings.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance is label format strings; otherwise, <c>false</c>.
        /// </returns>
        bool IsLabelFormatStrings();

        /// <summary>
        /// Gets the dispenser enabled at the index specified.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>
        /// 	<c>true</c> if the dispensor at the specified location is enabled
        /// </returns>
        bool GetDispenserEnabledAt(int index);

        /// <summary>
        /// Gets the dispenser brand at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The dispensor brand name at the specified index</returns>
        string GetDispenserBrandAt(int index);
    }
}
