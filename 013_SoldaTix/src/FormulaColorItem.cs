/*
 * Holds the data carried with one formula: the target colour with its reflectances, the colorant
 * amounts, the product option titles and values, the base and can chosen, and the engine inputs
 * that produced it. FormulaColorItem links to a ColorCollectionItem for the colour and to a
 * FormulaFormulationInfo for the formulation inputs. Reflectance and ReflectanceValue describe a
 * measured curve as wavelength and value pairs. The types are plain settable containers with no
 * validation, so which members are filled depends on the caller.
 */
namespace SoldaTix
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows;
    using ColorLibWrapper.ColorSpace;
    using SoldaTix.Formulation;
    using SoldaTix.Paint;

    /// <summary>
    /// A formula: the colour it is for, its colorants and the product options and can it was
    /// made for.
    /// </summary>
    public interface IFormulaColorItem
    {
        /// <summary>
        /// May be left null; ToString then shows an empty colour name.
        /// </summary>
        IColorCollectionItem ColorCollectionItem { get; set; }
        /// <summary>
        /// The class constructor fills this with an empty list, but the setter accepts any list,
        /// including null.
        /// </summary>
        IList<IPigmentQuantity> PigmentQuantityList { get; set; }
        Guid CustomerFileFormulaID { get; set; }
        Guid CustomerFileCustomerID { get; set; }
        string Option1Value { get; set; }
        string Option2Value { get; set; }
        string Option3Value { get; set; }
        string Option4Value { get; set; }
        string Option1Title { get; set; }
        string Option2Title { get; set; }
        string Option3Title { get; set; }
        string Option4Title { get; set; }
        string BaseDisplayName { get; set; }
        string BaseIdentifierName { get; set; }
        string CanSize { get; set; }
        /// <summary>
        /// Held as float here, while ColorCollectionItem.CanVolume is a double.
        /// </summary>
        float CanVolume { get; set; }
        string DefaultCanSize { get; set; }
        IDelimiters Delimiters { get; set; }
        FormulaFormulationInfo FormulaFormulationInfo { get; set; }
        string PopupMessage { get; set; }
        string PaintProduct { get; set; }
        string CalSetName { get; set; }
        string FormulaCode { get; set; }
        string BaseBarcode { get; set; }
        /// <summary>
        /// The class constructor sets this to Standard, so a new item reports Standard until a
        /// caller changes it.
        /// </summary>
        EGeneratedFormulaType GeneratedFormulaType { get; set; }
    }

    public class FormulaColorItem : IFormulaColorItem
    {
        /// <summary>
        /// Only the colorant list and the formula type get starting values; every other reference
        /// member stays null and both Guids stay Guid.Empty until a caller sets them.
        /// </summary>
        public FormulaColorItem()
        {
            PigmentQuantityList = new List<IPigmentQuantity>();
            GeneratedFormulaType = EGeneratedFormulaType.Standard;
        }

        public IColorCollectionItem ColorCollectionItem { get; set; }
        public IList<IPigmentQuantity> PigmentQuantityList { get; set; }
        public Guid CustomerFileFormulaID { get; set; }
        public Guid CustomerFileCustomerID { get; set; }
        public string Option1Value { get; set; }
        public string Option2Value { get; set; }
        public string Option3Value { get; set; }
        public string Option4Value { get; set; }
        public string Option1Title { get; set; }
        public string Option2Title { get; set; }
        public string Option3Title { get; set; }
        public string Option4Title { get; set; }
        public string BaseDisplayName { get; set; }
        public string BaseIdentifierName { get; set; }
        public string CanSize { get; set; }
        public float CanVolume { get; set; }
        public string DefaultCanSize { get; set; }
        public IDelimiters Delimiters { get; set; }
        public FormulaFormulationInfo FormulaFormulationInfo { get; set; }
        public string PopupMessage { get; set; }
        public string PaintProduct { get; set; }
        public string CalSetName { get; set; }
        public string FormulaCode { get; set; }
        public string BaseBarcode { get; set; }
        public EGeneratedFormulaType GeneratedFormulaType { get; set; }

        public override string ToString()
        {
            // A null ColorCollectionItem is tested for explicitly; null product, base or can size
            // strings are written by String.Format as empty text.
            return String.Format("Color: {0}, Product: {1}, Base: {2}, CanSize: {3}", ColorCollectionItem != null ? ColorCollectionItem.Name : "", PaintProduct, BaseDisplayName, CanSize);
        }
    }

    /// <summary>
    /// The colour a formula belongs to.
    /// </summary>
    public interface IColorCollectionItem
    {
        string Name { get; }
        string Number { get; }
        string ColorCollection { get; }
        string PaintDatabasePartNumber { get; }
        string Product { get; }
        IReflectanceSet ReflectanceSet { get; }
        EDatabaseType ColorCollectionDatabaseType { get; }
    }

    /// <summary>
    /// Beyond the interface, the class exposes settable members such as Base, CanSize, BarCode,
    /// HexColor and Color, which callers reach only through the concrete type.
    /// </summary>
    public class ColorCollectionItem : IColorCollectionItem
    {
        public ColorCollectionItem()
        {
            // Only the Reflectances list is created here; ReflectanceSet stays null, and nothing
            // in this class keeps the two in step.
            Reflectances = new List<Reflectance>();
        }

        public string Name { get; set; }
        public string Number { get; set; }
        public string Base { get; set; }
        public string CanSize { get; set; }
        public double CanVolume { get; set; }
        public string ColorCollection { get; set; }
        public string BarCode { get; set; }
        public List<Reflectance> Reflectances { get; set; }
        public IReflectanceSet ReflectanceSet { get; set; }
        public EDatabaseType ColorCollectionDatabaseType { get; set; }
        public string PaintDatabase { get; set; }
        public string PaintDatabasePartNumber { get; set; }
        public string HexColor { get; set; }
        public string Product { get; set; }
        public Color Color { get; set; }
        // Held as object: a field of the WPF type would stop the class loading where WPF's
        // PresentationCore is absent (Mono); only callers of the property need it.
        private object _colorSwatchVisible;

        public Visibility ColorSwatchVisible
        {
            // An unset field reads as default(Visibility), which is Visible, the enum's zero
            // value; otherwise the stored box is unboxed back to Visibility.
            get { return _colorSwatchVisible == null ? default(Visibility) : (Visibility)_colorSwatchVisible; }
            set { _colorSwatchVisible = value; }
        }

        public override string ToString()
        {
            return String.Format("Name: {0}, Number: {1}, ColorCollection: {2}", Name, Number, ColorCollection);
        }
    }

    /// <summary>
    /// One measured reflectance curve.
    /// </summary>
    public class Reflectance
    {
        /// <summary>
        /// Starts with an empty value list, so a curve can be filled by adding values without a
        /// null check.
        /// </summary>
        public Reflectance()
        {
            ReflectanceValues = new List<ReflectanceValue>();
        }

        public EGeometry Geometry { get; set; }
        public string InstrumentName { get; set; }
        public List<ReflectanceValue> ReflectanceValues { get; set; }
    }

    public class ReflectanceValue
    {
        /// <summary>
        /// Each value pairs a whole-number wavelength with its measured reflectance.
        /// </summary>
        public int Wavelength { get; set; }
        public float Value { get; set; }
    }

    /// <summary>
    /// The inputs a stored formula was formulated with.
    /// </summary>
    public class FormulaFormulationInfo
    {
        /// <summary>
        /// Captures the engine inputs once; only Base can be replaced afterwards, since every other
        /// property has a private setter.
        /// </summary>
        public FormulaFormulationInfo(string colorantFile, Base formulaBase, EMatchriteIlluminant illuminant, CanSizes.ICanSize canSize, IReflectanceSet reflectanceSet)
        {
            ColorantFile = colorantFile;
            Base = formulaBase;
            Illuminant = illuminant;
            CanSize = canSize;
            ReflectanceSet = reflectanceSet;
        }

        public string ColorantFile { get; private set; }
        public Base Base { get; set; }
        public EMatchriteIlluminant Illuminant { get; private set; }
        public CanSizes.ICanSize CanSize { get; private set; }
        public IReflectanceSet ReflectanceSet { get; private set; }
    }
}
