namespace SoldaTix.Formulation
{
    using System.Collections.Generic;
    using SoldaTix.CanSizes;
    using SoldaTix.Paint;

    /// <summary>
    /// Illuminant a formula is matched under. DayLight is another spelling of Daylight.
    /// </summary>
    public enum EMatchriteIlluminant
    {
        Daylight = 0,
        DayLight = Daylight,
        Fluorescent = 1,
        Incandescent = 2,
        D65 = 3,
        D50 = 4,
        TL84 = 5,
        A = 6,
        F02 = 7,
        iLab1_Studio_DataBase = 8,
        iLab2_Studio_DataBase = 9,
    }

    public enum EFormulationType
    {
        ColorMatch,
        Correction,
    }

    public enum EFormulationBaseType
    {
        Opaque,
        Clear,
        Colored,
    }

    public enum EFormulationSortMethod
    {
        By_Wedit_score,
    }

    /// <summary>
    /// Sort group of a formula's colorant combination; a lower value sorts first.
    /// </summary>
    public enum EFormulaColorantCombinationCategory
    {
        // Best first: ColorCombinationsSorter lists plain results, then "avoid" ones, then "no"
        // ones, and FullAutoBaseFormulationSelector keeps the lower category.
        Traditional = 0,
        AvoidUsing = 1,
        NoPigment = 2,
    }

    public interface IBaseSelection
    {
        bool AutoBaseSelect { get; }
        IBase Base { get; }
    }

    /// <summary>
    /// A base chosen by the user, or automatic selection when AutoBaseSelect is set.
    /// </summary>
    public class BaseSelection : IBaseSelection
    {
        public BaseSelection()
        {
        }

        public BaseSelection(IBase selectedBase)
        {
            Base = selectedBase;
        }

        public bool AutoBaseSelect { get; set; }
        public IBase Base { get; set; }
    }

    public interface IIlluminantSelection
    {
        EMatchriteIlluminant Illuminant { get; }
        bool AutoIlluminantSelect { get; }
    }

    public class IlluminantSelection : IIlluminantSelection
    {
        public IlluminantSelection()
        {
        }

        public IlluminantSelection(EMatchriteIlluminant illuminant, bool autoIlluminantSelect)
        {
            Illuminant = illuminant;
            AutoIlluminantSelect = autoIlluminantSelect;
        }

        public EMatchriteIlluminant Illuminant { get; set; }
        public bool AutoIlluminantSelect { get; set; }
    }

    /// <summary>
    /// A colour-matching or correction engine for one kind of paint database.
    /// </summary>
    public interface IFormulator
    {
        List<FormulationResult> Formulate(IDatabase paintDatabase, IReflectanceSet reflectances, IList<string> productOptionSelections, string productLine,
            string colorantFile, ICanSize canSize, IBaseSelection baseSelection, IIlluminantSelection illuminantSelection, IList<IBase> availableBases);

        List<FormulationResult> Correct(IDatabase paintDatabase, IReflectanceSet mistintReflectances, IReflectanceSet targetReflectances, IList<string> productOptionSelections, string productLine,
            string colorantFile, ICanSize canSize, BaseSelection baseSelection, IlluminantSelection illuminantSelection);

        List<FormulationResult> CorrectFromFormula(IDatabase paintDatabase, IReflectanceSet mistintReflectances, IReflectanceSet targetReflectances, IList<string> productOptionSelections, string productLine,
            string colorantFile, ICanSize canSize, BaseSelection baseSelection, IlluminantSelection illuminantSelection, IList<IPigmentQuantity> recipe);

        IDelimiters GetDelimitersForPaintDatabase(IDatabase paintDatabase);
    }
}
