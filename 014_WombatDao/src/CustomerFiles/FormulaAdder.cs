/*
 * Builds one new row set for a single formula colour item inside a private customer-files dataset,
 * then writes that dataset table by table through the generated table adapters. Add first creates
 * the colour row and its reflectances, then a units row, then a product-info row that points at
 * the units, then one can-size and one available-can-size row per can that point at the product,
 * and finally the formula row, which points at both the colour and the product, plus its
 * colorants. Every row links to others only through GUIDs made here, so the whole graph exists in
 * memory before anything reaches the database. Each Save call points an adapter at the stored
 * connection string and writes the dataset. Call Add once per instance, then Dispose to release
 * the dataset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ColorLibWrapper.ColorSpace;
using SoldaTix;
using SoldaTix.BaseBarcode;
using SoldaTix.CanSizes;
using SoldaTix.Paint;
using SoldaTix.ProductOptions;
using WombatDao.CustomerFiles;
using WombatDao.CustomerFiles.CustomerFilesTableAdapters;

namespace Wombat.Dao.CustomerFiles
{
    /// <summary>
    /// Saves a formula colour item in the customer files as CustomerFileToFormulaItemCreator
    /// reads it back: colour and reflectances, units, product info, can sizes with their base
    /// barcodes, the formula row and its colorants.
    /// </summary>
    internal class FormulaAdder : IDisposable
    {
        private readonly string _connectionString;
        private readonly IFormulaColorItem _formulaColorItem;
        private readonly IAvailableCanSizes _availableCanSizes;
        private readonly Guid _customerId;
        private readonly bool _autoFormulaCode;
        private readonly string _databasePartNumber;
        private readonly string _databaseVersion;
        private readonly IBaseBarcodeReader _baseBarcodeReader;
        private readonly List<Category> _categories;
        private readonly CustomerFilesDao _customerFilesDao;
        /// <summary>
        /// Holds every row Add creates until the Save calls write them; the same dataset is handed
        /// to the colorant step and to each adapter.
        /// </summary>
        private readonly WombatDao.CustomerFiles.CustomerFiles _customerFiles = new WombatDao.CustomerFiles.CustomerFiles();

        public FormulaAdder(string connectionString, IFormulaColorItem formulaColorItem, IAvailableCanSizes availableCanSizes, Guid customerId,
                            bool autoFormulaCode, string databasePartNumber, string databaseVersion, IBaseBarcodeReader baseBarcodeReader,
                            List<Category> categories, CustomerFilesDao customerFilesDao)
        {
            _connectionString = connectionString;
            _formulaColorItem = formulaColorItem;
            _availableCanSizes = availableCanSizes;
            _customerId = customerId;
            _autoFormulaCode = autoFormulaCode;
            _databasePartNumber = databasePartNumber;
            _databaseVersion = databaseVersion;
            _baseBarcodeReader = baseBarcodeReader;
            _categories = categories;
            _customerFilesDao = customerFilesDao;
        }

        /// <summary>
        /// The formula row written by Add.
        /// </summary>
        public WombatDao.CustomerFiles.CustomerFiles.FORMULARow NewFormulaID { get; private set; }

        /// <summary>
        /// The option selections, in slot order; only as many as the database has option
        /// categories when it names them.
        /// </summary>
        private List<string> Options
        {
            get
            {
                // Example: values "U1", "U2", "S", "P" with two categories keep only "U1" and
                // "U2"; with no categories, a null list or four or more, all four stay.
                var options = new List<string> { _formulaColorItem.Option1Value, _formulaColorItem.Option2Value, _formulaColorItem.Option3Value, _formulaColorItem.Option4Value };
                if (_categories != null && _categories.Count > 0 && _categories.Count < options.Count)
                {
                    options = options.Take(_categories.Count).ToList();
                }
                // Empty slots are removed after trimming, so later values shift down: "A", "", "C"
                // becomes "A", "C", and the product line and sheen below are taken from that
                // shorter list.
                return options.Where(o => !string.IsNullOrEmpty(o)).ToList();
            }
        }

        public void Add()
        {
            // The cast gives null for an item of another type, and then the name, number, source
            // and supplier fields below are written as empty strings.
            var colorCollectionItem = _formulaColorItem.ColorCollectionItem as ColorCollectionItem;
            FormulaFormulationInfo formulationInfo = _formulaColorItem.FormulaFormulationInfo;

            var color = _customerFiles.COLOR.NewCOLORRow();
            color.COLORID = Guid.NewGuid();
            color.CUSTOMERID = _customerId;
            // A missing or empty colour is stored as -1 in all three channels rather than as
            // black.
            bool hasColor = colorCollectionItem != null && !colorCollectionItem.Color.IsEmpty;
            color.R = hasColor ? colorCollectionItem.Color.R : -1;
            color.G = hasColor ? colorCollectionItem.Color.G : -1;
            color.B = hasColor ? colorCollectionItem.Color.B : -1;
            _customerFiles.COLOR.AddCOLORRow(color);

            if (formulationInfo != null)
            {
                // The cast gives null for another reflectance type, and AddReflectances then
                // writes nothing.
                AddReflectances(color.COLORID, formulationInfo.ReflectanceSet as ReflectanceSet);
            }

            IDelimiters delimiters = _formulaColorItem.Delimiters;
            var units = _customerFiles.UNITS.NewUNITSRow();
            units.UNITID = Guid.NewGuid();
            units.MAJORTITLE = delimiters.MajorTitle; units.MAJORUNIT = delimiters.MajorUnit; units.MAJORPREFIX = delimiters.MajorPrefix; units.MAJORSUFFIX = delimiters.MajorSuffix;
            // The minor, sub-minor and sub-sub-minor unit sizes are converted to decimal for their
            // columns; the major unit is assigned unconverted.
            units.MINORTITLE = delimiters.MinorTitle; units.MINORUNIT = (decimal)delimiters.MinorUnit; units.MINORPREFIX = delimiters.MinorPrefix; units.MINORSUFFIX = delimiters.MinorSuffix;
            units.SUBMINORTITLE = delimiters.SubMinorTitle; units.SUBMINORUNIT = (decimal)delimiters.SubMinorUnit; units.SUBMINORPREFIX = delimiters.SubMinorPrefix; units.SUBMINORSUFFIX = delimiters.SubMinorSuffix;
            units.SUBSUBMINORTITLE = delimiters.SubSubMinorTitle; units.SUBSUBMINORUNIT = (decimal)delimiters.SubSubMinorUnit; units.SUBSUBMINORPREFIX = delimiters.SubSubMinorPrefix; units.SUBSUBMINORSUFFIX = delimiters.SubSubMinorSuffix;
            units.TERMINATIONSTRING = delimiters.TerminationString;
            _customerFiles.UNITS.AddUNITSRow(units);

            List<string> options = Options;
            var productInfo = _customerFiles.PRODUCTINFO.NewPRODUCTINFORow();
            productInfo.PRODUCTID = Guid.NewGuid();
            productInfo.UNITID = units.UNITID;
            productInfo.SUPPLIER = colorCollectionItem == null ? "" : colorCollectionItem.PaintDatabase;
            productInfo.BASE = _formulaColorItem.BaseIdentifierName;
            // Read back as use types first, then sheen, then product line, so the last option
            // goes to the product line, the one before it to the sheen and the rest to use types.
            productInfo.PRODLINE = options.Count > 0 ? options[options.Count - 1] : "";
            // Example: options "U1", "U2", "S", "P" give product line "P", sheen "S" and use type
            // "U1/U2"; a single option "P" gives sheen "" and use type "".
            productInfo.SHEEN = options.Count > 1 ? options[options.Count - 2] : "";
            productInfo.USETYPE = string.Join("/", options.Take(Math.Max(0, options.Count - 2)));
            // The calibration columns are set only for a Base803 base; for any other base, or no
            // formulation info, they are left unassigned.
            var base803 = formulationInfo == null ? null : formulationInfo.Base as Base803;
            if (base803 != null)
            {
                productInfo.BASE803ID = base803.BaseNumber;
                productInfo.CALSETID = base803.CalsetID;
                productInfo.WHILECOLORANTID = base803.WhiteColorantID;
                productInfo.TOPOFFCOLORANTID = base803.TopoffColorantID;
                productInfo.OVERFILLPERCENT = base803.CanOverfillPct;
                productInfo.PREFILLPERCENT = base803.PrefillPct;
            }
            _customerFiles.PRODUCTINFO.AddPRODUCTINFORow(productInfo);

            // The alternate base is stored only when the display name differs from the identifier
            // name, otherwise as an empty string.
            string altBase = _formulaColorItem.BaseDisplayName != _formulaColorItem.BaseIdentifierName ? _formulaColorItem.BaseDisplayName : "";
            foreach (ICanSize canSize in _availableCanSizes)
            {
                // The barcode depends on the trimmed options, the base and the can number, so each
                // can size can get its own; with no reader every can gets "".
                string barcode = _baseBarcodeReader == null ? "" : _baseBarcodeReader.GetBarcodeFor(options, _formulaColorItem.BaseIdentifierName, canSize.Number);
                var can = _customerFiles.CANSIZE.NewCANSIZERow();
                // Each can size is written twice: here with the alternate base, and below into the
                // available-can-sizes table with the same product, size, amount and barcode but no
                // alternate base.
                can.PRODUCTID = productInfo.PRODUCTID; can.CANSIZE = canSize.Name; can.BASEAMT = canSize.Volume; can.BARCODE = barcode; can.ALTBASE = altBase;
                _customerFiles.CANSIZE.AddCANSIZERow(can);
                var available = _customerFiles.AVAILABLECANSIZES.NewAVAILABLECANSIZESRow();
                available.PRODUCTID = productInfo.PRODUCTID; available.CANSIZE = canSize.Name; available.BASEAMT = canSize.Volume; available.BARCODE = barcode;
                _customerFiles.AVAILABLECANSIZES.AddAVAILABLECANSIZESRow(available);
            }

            var formula = _customerFiles.FORMULA.NewFORMULARow();
            formula.FORMULAID = Guid.NewGuid();
            formula.COLORID = color.COLORID;
            formula.PRODUCTID = productInfo.PRODUCTID;
            formula.AUTOFORMULACODE = _autoFormulaCode;
            // An automatic code comes from the DAO in place of the item's own code; otherwise a
            // null code is stored as "".
            formula.FORMULACODE = _autoFormulaCode ? _customerFilesDao.GetNextAutoFormulaCode() : (_formulaColorItem.FormulaCode ?? "");
            formula.BASEAMT = _formulaColorItem.CanVolume;
            formula.DATETIME = DateTime.Now;
            formula.COLORNAME = colorCollectionItem == null ? "" : colorCollectionItem.Name;
            formula.COLORNUMBER = colorCollectionItem == null ? "" : colorCollectionItem.Number;
            formula.COLORSRC = colorCollectionItem == null ? "" : colorCollectionItem.ColorCollection;
            // Reads the uncast item, so an item that is not a ColorCollectionItem still records
            // its database type here while its name fields stay empty; only a missing item is
            // stored as Manual.
            formula.MODE = _formulaColorItem.ColorCollectionItem == null ? EDatabaseType.Manual.ToString() : _formulaColorItem.ColorCollectionItem.ColorCollectionDatabaseType.ToString();
            // -1 marks a formula with no formulation info; otherwise the illuminant enum is stored
            // as its numeric value.
            formula.ILLUMINANT = formulationInfo == null ? (short)-1 : (short)formulationInfo.Illuminant;
            formula.DEFAULTCAN = _formulaColorItem.CanSize;
            formula.DATABASEPARTNUMBER = _databasePartNumber;
            formula.DATABASEVERSIONNUMBER = _databaseVersion;
            if (formulationInfo != null)
            {
                formula.COLORANTFILE = formulationInfo.ColorantFile;
            }
            formula.JOBDESC = "";
            formula.COLORDESC = "";
            formula.NOTES = "";
            formula.STOREID = "";
            _customerFiles.FORMULA.AddFORMULARow(formula);

            // Hands over the shared dataset and the new formula's ID; the colorant adapter saved
            // last writes whatever rows that call added.
            CustomerFilesDao.AddColorants(_formulaColorItem, _customerFiles, formula.FORMULAID);

            // Tables are written in an order where each row another row refers to by ID is saved
            // first: colour before reflectances and formula, units before product info, product
            // info before can sizes and formula, formula before colorants.
            Save(new COLORTableAdapter());
            Save(new REFLECTANCESTableAdapter());
            Save(new UNITSTableAdapter());
            Save(new PRODUCTINFOTableAdapter());
            Save(new CANSIZETableAdapter());
            Save(new AVAILABLECANSIZESTableAdapter());
            Save(new FORMULATableAdapter());
            Save(new COLORANTTableAdapter());
            // Set only after every save returns, so if a save throws, the property keeps its
            // earlier value, null on a new instance.
            NewFormulaID = formula;
        }

        /// <summary>
        /// Dynamic because each generated adapter is its own type; Connection and Update are
        /// resolved at run time, so any adapter passed in must expose both.
        /// </summary>
        private void Save(dynamic adapter)
        {
            using (adapter)
            {
                // Must be set before Update, or the adapter would use its own built-in connection
                // string; the using block disposes the adapter even when Update throws.
                adapter.Connection.ConnectionString = _connectionString;
                adapter.Update(_customerFiles);
            }
        }

        /// <summary>
        /// The stored reflectance type codes, as CustomerFileToFormulaItemCreator reads them.
        /// </summary>
        private static readonly Dictionary<EGeometry, short> ReflectanceTypes = new Dictionary<EGeometry, short>
        {
            { EGeometry.Sphere_D8_I, 1 }, { EGeometry.D45__0, 2 }, { EGeometry.Colorgen_D8_I, 3 }, { EGeometry.Sphere_D8_E, 5 }, { EGeometry.Colorgen_D8_E, 6 },
        };

        /// <summary>
        /// Writes one row per stored wavelength for every geometry in ReflectanceTypes that the set
        /// holds; geometries the set lacks, and geometries outside the table, are skipped.
        /// </summary>
        private void AddReflectances(Guid colorId, ReflectanceSet reflectanceSet)
        {
            if (reflectanceSet == null)
            {
                return;
            }
            foreach (var type in ReflectanceTypes)
            {
                if (!reflectanceSet.HasReflectances(type.Key))
                {
                    continue;
                }
                double[] values = reflectanceSet.GetReflectances16(type.Key);
                for (int i = 0; i < values.Length; i++)
                {
                    var row = _customerFiles.REFLECTANCES.NewREFLECTANCESRow();
                    row.ColorID = colorId;
                    row.Type = type.Value;
                    // Columns are named in 20 nm steps from 400: index 0 gives R400, index 15
                    // gives R700.
                    row.Wavelength = "R" + (400 + i * 20);
                    row.Value = values[i];
                    _customerFiles.REFLECTANCES.AddREFLECTANCESRow(row);
                }
            }
        }

        /// <summary>
        /// Disposes only the dataset; the adapters are already disposed inside Save.
        /// </summary>
        public void Dispose()
        {
            _customerFiles.Dispose();
        }
    }
}
