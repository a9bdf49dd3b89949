/*
 * Converts between label template types and their names. GetLabelTemplateType maps a template's
 * display name, in any of several languages, to its type, and GetEnglishLabelTemplateName turns a
 * type back into its English name. GetLabelTemplateForceToLandscape swaps the two portrait types
 * for their landscape counterparts. The English names returned are strings that the name lookup
 * accepts, so each of the six standard types survives a round trip through both methods.
 */
namespace WombatLegacy.Printer
{
    public class LabelTemplateTypeFactory
    {
        /// <summary>
        /// RoundedPortrait becomes RoundedLandscape and WidePortrait becomes WideStandard. Every
        /// other value, Custom included, comes back unchanged, either through the listed cases or
        /// through the return after the switch.
        /// </summary>
        public static ELabelTemplateType GetLabelTemplateForceToLandscape(ELabelTemplateType templateType)
        {
            switch (templateType)
            {
                case ELabelTemplateType.NarrowCustom:
                case ELabelTemplateType.NarrowStandard:
                case ELabelTemplateType.RoundedLandscape:
                case ELabelTemplateType.WideStandard:
                    return templateType;

                case ELabelTemplateType.RoundedPortrait:
                    return ELabelTemplateType.RoundedLandscape;

                case ELabelTemplateType.WidePortrait:
                    return ELabelTemplateType.WideStandard;
            }

            return templateType;
        }

        public static ELabelTemplateType GetLabelTemplateType(string templateName)
        {
            // Matching is exact and case-sensitive, so 'narrow custom' or a name with extra spaces
            // is not recognised. Some French names are listed both with and without accents.
            switch(templateName)
            {
                case "Narrow Custom":
                case "smalt brugerdefineret format":
                case "Benutzerdefiniert Schmal":
                case "Angosta Personalizada":
                case "Personnalisé, étroit":
                case "Personnalise, etroit":
                case "Stretta Personalizzata":
                case "Smal (eigen)":
                case "Estreita Personalizada":
                case "Узкий особый":
                case "窄自定义":
                case "窄自定義":
                case "좁은 범위의 맞춤":
                    // For example, 'Smal (eigen)' and '窄自定义' both give NarrowCustom.
                    return ELabelTemplateType.NarrowCustom;

                case "Narrow Standard":
                case "smalt standardformat":
                case "Standard Schmal":
                case "Angosta Estándar":
                case "Standard, étroit":
                case "Standard, etroit":
                case "Stretta Standard":
                case "Smal (standaard)":
                case "Estreita Padrão":
                case "Узкий стандартный":
                case "窄标准":
                case "窄標準":
                case "좁은 범주의 표준":
                    return ELabelTemplateType.NarrowStandard;

                case "Rounded Landscape":
                case "afrundet tværformat":
                case "Querformat Abgerundet":
                case "Horizontal Redondeada":
                case "Paysage, arrondi":
                case "Arrotondata Orizzontale":
                case "Afgerond (liggend)":
                case "Arredondada Paisagem":
                case "Закругленный, альбомн.":
                case "圆形横向":
                case "圓形橫向":
                case "둥글린 풍경사진":
                    return ELabelTemplateType.RoundedLandscape;

                case "Rounded Portrait":
                case "afrundet højformat":
                case "Hochformat Abgerundet":
                case "Vertical Redondeada":
                case "Portrait, arrondi":
                case "Arrotondata Verticale":
                case "Afgerond (staand)":
                case "Arredondada Retrato":
                case "Закругленный, книжн.":
                case "圆形纵向":
                case "圓形縱向":
                case "둥글린 인물사진":
                    return ELabelTemplateType.RoundedPortrait;

                case "Wide Portrait":
                case "bredt højformat":
                case "Hochformat Breit":
                case "Vertical Ancha":
                case "Portrait, large":
                case "Verticale Larga":
                case "Breed (staand)":
                case "Retrato Larga":
                case "Широкий, книжн.":
                case "宽纵向":
                case "寬縱向":
                case "와이드 포트레이트":
                    return ELabelTemplateType.WidePortrait;

                case "Wide Standard":
                case "bredt standardformat":
                case "Standard Breit":
                case "Estándar Ancha":
                case "Standard, large":
                case "Standard Larga":
                case "Standard, largeї" :
                case "Breed (standaard)":
                case "Padrão Larga":
                case "Широкий стандартный":
                case "宽标准":
                case "寬標準":
                case "넓은 표준":
                    return ELabelTemplateType.WideStandard;

                // Any name not listed, null included, falls back to Custom.
                default:
                    return ELabelTemplateType.Custom;
            }
        }

        public static string GetEnglishLabelTemplateName(ELabelTemplateType templateType, string desc)
        {
            // A Custom type with a non-empty description returns that description as its name; a
            // Custom type with no description falls through the switch.
            if(!string.IsNullOrEmpty(desc) && templateType == ELabelTemplateType.Custom)
            {
                return desc;
            }

            //Description logic for standard types is always in English.
            switch(templateType)
            {
                case ELabelTemplateType.NarrowCustom:
                    return "Narrow Custom";
                case ELabelTemplateType.NarrowStandard:
                    return "Narrow Standard";
                case ELabelTemplateType.RoundedLandscape:
                    return "Rounded Landscape";
                case ELabelTemplateType.RoundedPortrait:
                    return "Rounded Portrait";
                case ELabelTemplateType.WidePortrait:
                    return "Wide Portrait";
                case ELabelTemplateType.WideStandard:
                    return "Wide Standard";
            }

            // Reached for Custom without a description and for any unlisted value, so calling
            // GetLabelTemplateType on the result gives NarrowCustom, not Custom.
            return "Narrow Custom";
        }
    }
}
