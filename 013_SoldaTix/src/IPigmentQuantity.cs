namespace SoldaTix
{
    using System;
    using System.Drawing;

    /// <summary>
    /// One colorant of a formula: its volume (Amount, fluid ounces) and the same volume split into
    /// the database's major to sub-sub-minor units.
    /// </summary>
    public interface IPigmentQuantity : IPigment, ICloneable
    {
        string PigmentName { get; }
        double Amount { get; set; }
        float MajorAmount { get; }
        float MinorAmount { get; }
        float SubMinorAmount { get; }
        float SubSubMinorAmount { get; }
        Color RGB { get; }
        bool IsColorSquareVisible { get; }
        string DispenserAmount { get; }
        string DispenserVolume { get; }
        string FormulaString { get; }
        bool IsUsingFormulaRounding { get; set; }
        bool ScaleBy(double scalingFactor);
        void GetPartsFromVolume(IDelimiters delimiters);
    }
}
