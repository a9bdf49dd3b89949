/*
 * Renders a pigment quantity as text in a notation driven by an IDelimiters set: each of up to
 * four amount levels is written as prefix, amount and suffix, then an optional termination string
 * is added and the whole result is upper-cased with every "NONE" removed. Suffixes of the form
 * <*n> multiply the amount before the suffix is cleaned for output. When the major suffix and
 * sub-minor prefix are both "/", a separate three-level path writes zero amounts too and leaves
 * the sub-sub-minor level out.
 */
namespace SoldaTix
{
    using System;
    using System.Text;
    using SoldaTix.Utility;

    public static class ColorantStringCreator
    {
        public static string CreateString(IPigmentQuantity pigmentQuanity, IDelimiters delimiters)
        {
            var sb = new StringBuilder();
            // handle imatch formats legacy "13.41/0.00/0.01hv1+2"
            if (delimiters.MajorSuffix == "/" && delimiters.SubMinorPrefix == "/")
            {
                return GetImatchStandardFormatString(pigmentQuanity, delimiters, sb);
            }

            // In this path a level is written only when its amount is above zero, so a zero or
            // negative amount drops its prefix and suffix as well.
            float major = pigmentQuanity.MajorAmount;
            float minor = pigmentQuanity.MinorAmount;
            float subMinor = pigmentQuanity.SubMinorAmount;
            float subSubMinor = pigmentQuanity.SubSubMinorAmount;

            if (major > 0)
            {
                float majorModified = major;
                ConditionSuffix(delimiters.MajorSuffix, ref majorModified);
                // The major prefix is not passed through FixPrefix, but a "none" prefix still
                // vanishes because the final upper-casing and "NONE" removal catch it.
                sb.Append(delimiters.MajorPrefix).Append(majorModified).Append(FixSuffix(delimiters.MajorSuffix));
            }

            // Truncating MajorUnit / 0.033814 + 0.1 to an int gives 1 only for quotients from 0.9
            // up to below 1.9; MajorUnit 0.033814 gives 1.1 → 1 and takes the ounces branch, while
            // MajorUnit 1 gives about 29.67 → 29 and does not.
            int testForSpectrophotometer = (int) ((delimiters.MajorUnit / 0.033814) + 0.1);
            bool isOuncesBased = testForSpectrophotometer == 1;

            if (minor > 0)
            {
                float minorModified = minor;
                ConditionSuffix(delimiters.MinorSuffix, ref minorModified);
                string minorTemp;

                if (isOuncesBased)
                {
                    if (delimiters.MinorUnit != 0)
                    {
                        minorModified /= delimiters.MinorUnit;
                    }
                    // After dividing by MinorUnit (skipped when it is zero), the amount is
                    // formatted with two decimals and cut to two characters by StringUtils.Right,
                    // e.g. 0.5 formats as ".50" first.
                    minorTemp = SoldaTix.Utility.StringUtils.Right(String.Format("{0:#.00}", minorModified), 2);
                    sb.Append(FixPrefix(delimiters.MinorPrefix)).Append(minorTemp).Append(FixSuffix(delimiters.MinorSuffix));
                }
                else
                {
                    sb.Append(FixPrefix(delimiters.MinorPrefix)).Append(minorModified).Append(FixSuffix(delimiters.MinorSuffix));
                }
            }

            if (subMinor > 0)
            {
                float subMinorModified = subMinor;
                ConditionSuffix(delimiters.SubMinorSuffix, ref subMinorModified);
                sb.Append(FixPrefix(delimiters.SubMinorPrefix)).Append(subMinorModified).Append(FixSuffix(delimiters.SubMinorSuffix));
            }

            if (subSubMinor > 0)
            {
                float subSubMinorModified = subSubMinor;
                ConditionSuffix(delimiters.SubSubMinorSuffix, ref subSubMinorModified);

                sb.Append(FixPrefix(delimiters.SubSubMinorPrefix)).Append(subSubMinorModified).Append(FixSuffix(delimiters.SubSubMinorSuffix));
            }

            return AppendTerminationString(delimiters, sb);
        }

        private static string AppendTerminationString(IDelimiters delimiters, StringBuilder sb)
        {
            if (!StringUtils.IsEmpty(delimiters.TerminationString))
            {
                sb.Append(" ").Append(delimiters.TerminationString);
            }

            // Upper-casing runs before the replace, so "none", "None" or "NONE" anywhere in the
            // output, including inside prefixes, suffixes or the termination string, is removed.
            return (sb.ToString().ToUpper().Replace("NONE", ""));
        }

        private static string GetImatchStandardFormatString(IPigmentQuantity pigmentQuanity, IDelimiters delimiters, StringBuilder sb)
        {
            float major = pigmentQuanity.MajorAmount;
            float minor = pigmentQuanity.MinorAmount;
            float subMinor = pigmentQuanity.SubMinorAmount;

            // Here the test is >= 0, so zero amounts are still written and each level keeps its
            // delimiters in place.
            if (major >= 0)
            {
                float majorModified = major;
                ConditionSuffix(delimiters.MajorSuffix, ref majorModified);
                sb.Append(delimiters.MajorPrefix).Append(majorModified).Append(FixSuffix(delimiters.MajorSuffix));
            }

            int testForSpectrophotometer = (int)((delimiters.MajorUnit / 0.033814) + 0.1);
            bool isOuncesBased = testForSpectrophotometer == 1;

            if (minor >= 0)
            {
                float minorModified = minor;
                ConditionSuffix(delimiters.MinorSuffix, ref minorModified);
                string minorTemp;

                if (isOuncesBased)
                {
                    if (delimiters.MinorUnit != 0)
                    {
                        minorModified /= delimiters.MinorUnit;
                    }
                    minorTemp = SoldaTix.Utility.StringUtils.Right(String.Format("{0:#.00}", minorModified), 2);
                    sb.Append(FixPrefix(delimiters.MinorPrefix)).Append(minorTemp).Append(FixSuffix(delimiters.MinorSuffix));
                }
                else
                {
                    sb.Append(FixPrefix(delimiters.MinorPrefix)).Append(minorModified).Append(FixSuffix(delimiters.MinorSuffix));
                }
            }

            if (subMinor >= 0)
            {
                float subMinorModified = subMinor;
                ConditionSuffix(delimiters.SubMinorSuffix, ref subMinorModified);
                sb.Append(FixPrefix(delimiters.SubMinorPrefix)).Append(subMinorModified).Append(FixSuffix(delimiters.SubMinorSuffix));
            }

            return AppendTerminationString(delimiters, sb);
        }

        private static string FixSuffix(string suffix)
        {
            suffix = StringUtils.EmptyStringIfNull(suffix);

            if (StringUtils.EqualsIgnoreCase(suffix, "none"))
            {
                return "";
            }
            // A multiplier suffix such as "<*2>oz" keeps only the text after the first ">", giving
            // "oz", and "<*2>" alone gives an empty string; ConditionSuffix must read the raw
            // suffix before this strips the marker.
            if (StringUtils.AllFound(suffix, new[] { "<*", ">" }))
            {
                int pos = suffix.IndexOf(">");
                suffix = (suffix.Length > (pos + 1)) ? suffix.Substring(pos + 1) : "";
            }

            return suffix;
        }

        private static string FixPrefix(string prefix)
        {
            prefix = StringUtils.EmptyStringIfNull(prefix);

            if (StringUtils.EqualsIgnoreCase(prefix, "none"))
            {
                return "";
            }

            return prefix;
        }

        private static void ConditionSuffix(string suffix, ref float amount)
        {
            // multiplier suffix, e.g. <*2> (*2), <*4> (*4)
            if (StringUtils.AllFound(suffix, new[] { "<*", ">" }))
            {
                // The factor between "<*" and ">" is converted with StringUtils.ToInt, so "<*4>"
                // turns an amount of 1.5 into 6.
                int fct = StringUtils.ToInt(StringUtils.Between(suffix, "<*", ">"));
                amount = (amount * fct);
            }
        }
    }
}
