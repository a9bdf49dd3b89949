/*
 * Builds the base-selection MenuOption element with ID 6 for 803 tinting. CreateBaseElement picks
 * one of two shapes. When auto base select is on, every available base is listed with UserSelected
 * false; otherwise only the chosen base is listed, with UserSelected true. Both shapes fill each
 * Option through Create803BaseOptionElement and accept only Base803 objects, throwing
 * ArgumentException for anything else.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using SoldaTix.Formulation;
using SoldaTix.Paint;

namespace WombatLegacy.Formulation
{
    /// <summary>
    /// Creates the base selection xml used for tinting 803.
    /// </summary>
    public class FormulatorHelper803 : IFormulatorHelper803
    {
        public XElement CreateBaseElement(IBaseSelection baseSelection, IEnumerable<IBase> availableBases)
        {
            if (baseSelection.AutoBaseSelect==false)
            {
                return CreateSpecifiedBaseElement(baseSelection);
            }

            return Create803AutoBaseSelectElement(availableBases);
        }

        private static XElement Create803AutoBaseSelectElement(IEnumerable<IBase> availableBases)
        {
            var baseSelectorOption = new XElement("MenuOption");
            baseSelectorOption.SetAttributeValue("ID", "6");
            baseSelectorOption.SetAttributeValue("UserSelected", "false");
            var name = new XElement("Name")
            {
                Value = "Base"
            };
            baseSelectorOption.Add(name);

            foreach (var availableBase in availableBases)
            {
                // The first entry that is not a Base803, including null, throws and discards the
                // partly built element. An empty sequence yields a MenuOption holding only Name.
                var b = availableBase as Base803;
                if (b == null)
                {
                    throw new ArgumentException("All available bases must be of Base803 type");
                }
                var basenode = Create803BaseOptionElement(b);
                baseSelectorOption.Add(basenode);
            }
            return baseSelectorOption;
        }

        private static XElement CreateSpecifiedBaseElement(IBaseSelection baseSelection)
        {
            if (baseSelection.AutoBaseSelect)
            {
                throw new ArgumentException("AutoBase select not supported");
            }
            var baseSelectorOption = new XElement("MenuOption");
            baseSelectorOption.SetAttributeValue("ID", "6");

            // A null Base also fails this cast and reaches the exception below.
            var simpleBase = baseSelection.Base as Base803;
            if (simpleBase != null)
            {
                baseSelectorOption.SetAttributeValue("UserSelected", "true");

                var name = new XElement("Name")
                {
                    Value = "Base"
                };
                baseSelectorOption.Add(name);

                var baseNode = Create803BaseOptionElement(simpleBase);
                baseSelectorOption.Add(baseNode);
            }
            else
            {
                throw new ArgumentException("The Base Selection must be a Base803 type");
            }
            return baseSelectorOption;
        }

        private static XElement Create803BaseOptionElement(Base803 base803)
        {
            var el = new XElement("Option");
            // SetElementValue omits a child whose value is null, so a null DisplayName produces an
            // Option without RetailName.
            el.SetElementValue("value", @base803.Name);
            el.SetElementValue("RetailName", @base803.DisplayName);
            el.SetElementValue("CalSetID", base803.CalsetID);
            el.SetElementValue("PrefillPercent", base803.PrefillPct);
            el.SetElementValue("OverfillPercent", base803.CanOverfillPct);
            el.SetElementValue("WhiteColorantID", base803.WhiteColorantID);
            el.SetElementValue("TopoffColorantID", base803.TopoffColorantID);
            return el;
        }

    }
}
