/*
 * Maps label template types to printing attributes: custom-label visibility, size category,
 * template name and label format.
 */
namespace WombatLegacy.Printer
{
    public class LabelTemplateUtility : ILabelTemplateUtility
    {
        public bool IsCustomLabelVisible(ELabelTemplateType labelType)
        {
            // False only for Custom and NarrowStandard; every other type, NarrowCustom included,
            // shows the custom label.
            return !(labelType == ELabelTemplateType.Custom || labelType == ELabelTemplateType.NarrowStandard);
        }

        public string GetLabelSize(ELabelTemplateType labelTemplateType)
        {
            switch (labelTemplateType)
            {
                case ELabelTemplateType.Custom:
                case ELabelTemplateType.NarrowCustom:
                case ELabelTemplateType.NarrowStandard:
                    return "Narrow";
                case ELabelTemplateType.RoundedLandscape:
                case ELabelTemplateType.RoundedPortrait:
                    return "Rounded";
                case ELabelTemplateType.WidePortrait:
                case ELabelTemplateType.WideStandard:
                    return "Wide";
                // Any type not listed falls back to Narrow, the same result as Custom and the
                // narrow types.
                default:
                    return "Narrow";
            }
        }

        /// <summary>
        /// Returns the same text for every template type.
        /// </summary>
        public string GetEnglishTemplateName(ELabelTemplateType labelTemplateType)
        {
            // Not localized
            return "Narrow Custom";
        }

        public string GetLabelFormat(IPrinterSettings printerSettings)
        {
            // The choice is delegated to the printer settings; a null settings object throws.
            return printerSettings.IsLabelFormatStrings() ? "Strings" : "Columns";
        }
    }
}
