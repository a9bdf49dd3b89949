/*
 * Holds a recipe whose name, units and color specification are fixed at construction. Its
 * descriptive strings can still be edited afterwards, and its colorant list starts empty and grows
 * only through the two add methods.
 */
namespace WombatLegacy.Cxf3
{
    using System.Collections.Generic;

    public class Cxf3Recipe
    {
        public string Name { get; private set; }
        public string Units { get; private set; }
        public List<Cxf3Colorant> Colorants { get; private set; }
        public string ColorSpecification { get; private set; }
        public string Comments { get; set; }
        public string ProductName { get; set; }
        public string Approved { get; set; }
        public bool AlreadyUsedForProduct { get; set; }

        /// <summary>
        /// The optional strings default to empty rather than null, and AlreadyUsedForProduct starts
        /// false.
        /// </summary>
        public Cxf3Recipe(string name, string units, string colorSpec, string comments = "", string productName = "",
                          string approved = "")
        {
            Name = name;
            Units = units;
            ColorSpecification = colorSpec;
            Colorants = new List<Cxf3Colorant>();
            Comments = comments;
            ProductName = productName;
            Approved = approved;
        }

        public void AddColorant(Cxf3Colorant colorant)
        {
            Colorants.Add(colorant);
        }

        /// <summary>
        /// Appends in the given order without checking for duplicates; a null list makes AddRange
        /// throw ArgumentNullException.
        /// </summary>
        public void AddColorants(List<Cxf3Colorant> colorants)
        {
            Colorants.AddRange(colorants);
        }
    }
}
