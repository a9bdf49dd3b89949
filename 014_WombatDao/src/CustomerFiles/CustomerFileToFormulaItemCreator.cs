/*
 * Builds a populated formula color item for one customer formula ID from the customer files typed
 * dataset. GetFormula drives the work: it gets the DAO's connection string through a weak
 * reference and loads the formula view and colorant rows into the passed dataset. It then picks
 * the matching formula row and copies its color, options, base, can and barcode data, builds unit
 * delimiters from the UNITS table and creates one pigment quantity per colorant row. When the
 * row's MODE maps to a known database type, it also loads reflectance rows by color ID and
 * attaches formulation info, and an 803 base may then replace that info's base. The dataset passed
 * in is filled in place and shared by these helpers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using ColorLibWrapper.ColorSpace;
using log4net;
using SoldaTix;
using SoldaTix.Paint;
using WombatLegacy.Formulation;

namespace WombatDao.CustomerFiles
{
    internal class CustomerFileToFormulaItemCreator
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(CustomerFileToFormulaItemCreator));
        /// <summary>
        /// Held weakly so this creator does not keep the DAO alive; GetFormula throws once the DAO
        /// has been collected.
        /// </summary>
        private readonly WeakReference _customerFilesDaoReference;

        public CustomerFileToFormulaItemCreator(CustomerFilesDao dao)
        {
            _customerFilesDaoReference = new WeakReference(dao);
        }

        /// <summary>
        /// Writes value into the first empty slot among Option1Value to Option4Value and ignores
        /// null or empty values. Once all four are filled, each further value overwrites
        /// Option4Value. Example: with Option1 and Option2 set, "Gloss" goes to Option3Value.
        /// </summary>
        private void AddToNextAvailableOption(FormulaColorItem formulaColorItem, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;

            }
            if (string.IsNullOrEmpty(formulaColorItem.Option1Value))
            {
                formulaColorItem.Option1Value = value;
            }
            else if (string.IsNullOrEmpty(formulaColorItem.Option2Value))
            {
                formulaColorItem.Option2Value = value;
            }
            else if (string.IsNullOrEmpty(formulaColorItem.Option3Value))
            {
                formulaColorItem.Option3Value = value;
            }
            else
            {
                formulaColorItem.Option4Value = value;
            }
        }

        /// <summary>
        /// Builds the major, minor, sub-minor and sub-sub-minor units and the termination string
        /// from the UNITS row matching the formula's UNITID. It adds the formula's database part
        /// and version numbers, each null when its column is null. Every unit field is read
        /// directly from that row, so a UNITS row must exist for the id.
        /// </summary>
        private static IDelimiters CreateDelimiters(string conStr, CustomerFiles.CustomerFormulaViewRow formulaRow)
        {
            var unitsRow = GetUnits(conStr, formulaRow.UNITID);
            var major = new DelimiterUnit(unitsRow.MAJORTITLE, (float)unitsRow.MAJORUNIT, unitsRow.MAJORPREFIX, unitsRow.MAJORSUFFIX);
            var minor = new DelimiterUnit(unitsRow.MINORTITLE, (float)unitsRow.MINORUNIT, unitsRow.MINORPREFIX, unitsRow.MINORSUFFIX);
            var subMinor = new DelimiterUnit(unitsRow.SUBMINORTITLE, (float)unitsRow.SUBMINORUNIT, unitsRow.SUBMINORPREFIX, unitsRow.SUBMINORSUFFIX);
            var subSubMinor = new DelimiterUnit(unitsRow.SUBSUBMINORTITLE, (float)unitsRow.SUBSUBMINORUNIT, unitsRow.SUBSUBMINORPREFIX, unitsRow.SUBSUBMINORSUFFIX);
            var databasePartNumber = formulaRow.IsDATABASEPARTNUMBERNull() ? null : formulaRow.DATABASEPARTNUMBER;
            var databaseVersionNumber = formulaRow.IsDATABASEVERSIONNUMBERNull() ? null : formulaRow.DATABASEVERSIONNUMBER;
            var delimiters = new Delimiters(major,
                                                   minor,
                                                   subMinor,
                                                   subSubMinor,
                                                   "",
                                                   unitsRow.TERMINATIONSTRING,
                                                   databasePartNumber,
                                                   databaseVersionNumber);
            return delimiters;
        }

        /// <summary>
        /// Loads this color's reflectance rows and groups them by Type, reducing each group to 16
        /// values labelled R400 to R700. It stores each group in the slot for its geometry and then
        /// sets FormulaFormulationInfo from the colorant file, base, illuminant, can size and the
        /// resulting reflectance set.
        /// </summary>
        private static void AddFormulaFormulationInfo(string conStr, string colorantFile, CustomerFiles customerFiles,
                                                  IFormulaColorItem formulaColorItem, CustomerFiles.CustomerFormulaViewRow formulaRow)
        {
            // Fills the shared dataset's REFLECTANCES table for this formula's COLORID; the query
            // below reads every row of that table, not only rows with this color ID.
            using (var adapter = new CustomerFilesTableAdapters.REFLECTANCESTableAdapter {Connection = {ConnectionString = conStr}})
            {
                adapter.FillByColorID(customerFiles.REFLECTANCES, formulaRow.COLORID);
            }
            // The stored ILLUMINANT value is cast straight to the illuminant enum with no range
            // check.
            var illuminant = (SoldaTix.Formulation.EMatchriteIlluminant)formulaRow.ILLUMINANT;

            double[] refls045 = null;
            double[] reflsSphereIncluded = null;
            double[] reflsSphereExcluded = null;

            double[] rColorGenInc = null;
            double[] rColorGenExc = null;

            string[] wavelengths045 = null;
            string[] wavelengthsSphereIncluded = null;
            string[] wavelengthsSphereExcluded = null;
            string[] wavelengthColorGenInc = null;
            string[] wavelengthColorGenExc = null;

            // Stays Sphere_D8_I when there are no reflectance rows. Otherwise it ends as the
            // geometry of the last Type processed, in the order Distinct yields them, and that
            // value is passed to ReflectanceSet.
            var geometry = EGeometry.Sphere_D8_I;

            var reflectances =
                from row in customerFiles.REFLECTANCES.Rows.Cast<CustomerFiles.REFLECTANCESRow>()
                select row;

            foreach (var reflType in reflectances.Select(row => row.Type).Distinct())
            {
                // Each Type gets fresh 16-entry arrays, so different slots share arrays only in
                // the All case.
                var values = new double[16];
                var wavelengths = new string[16];

                var orderedReflectances =
                    (from refl in reflectances
                     where refl.Type == reflType
                     orderby refl.Wavelength
                     select refl)
                    .ToList();
                // Sixteen values are used as they are, in ascending Wavelength order.
                if (orderedReflectances.Count == 16)
                {
                    for (var i = 0; i < 16; i++)
                    {
                        values[i] = orderedReflectances[i].Value;
                        // Labels step by 20: i = 0 gives R400 and i = 15 gives 400 + 300, R700.
                        wavelengths[i] = "R" + (400 + (i * 20));
                    }
                }
                else if (orderedReflectances.Count == 31)
                {
                    // With 31 values, every second ordered value is kept (indices 0, 2, ..., 30),
                    // which gives 16 values under the same labels; for example i = 15 reads index
                    // 30 and is labelled R700.
                    for (var i = 0; i < 16; i++)
                    {
                        values[i] = orderedReflectances[i * 2].Value;
                        wavelengths[i] = "R" + (400 + (i * 20));
                    }
                }
                else
                {
                    // Any other count for any Type aborts the whole formula load.
                    throw new ApplicationException("Expected 16 or 31 reflectance values, actual: " + orderedReflectances.Count);
                }

                // Unrecognized Type codes throw from GeometryFromDatabase. D0 (code 4) has no case
                // below, so its values are not stored, yet geometry still becomes D0.
                geometry = GeometryFromDatabase(reflType);

                switch (geometry)
                {
                    case EGeometry.D45__0:
                        refls045 = values;
                        wavelengths045 = wavelengths;
                        break;
                    case EGeometry.Sphere_D8_I:
                        reflsSphereIncluded = values;
                        wavelengthsSphereIncluded = wavelengths;
                        break;
                    case EGeometry.Sphere_D8_E:
                        reflsSphereExcluded = values;
                        wavelengthsSphereExcluded = wavelengths;
                        break;
                    case EGeometry.Colorgen_D8_I:
                        rColorGenInc = values;
                        wavelengthColorGenInc = wavelengths;
                        break;
                    case EGeometry.Colorgen_D8_E:
                        rColorGenExc = values;
                        wavelengthColorGenExc = wavelengths;
                        break;
                    // All puts the same arrays into the 45/0, sphere-included and sphere-excluded
                    // slots and leaves the Colorgen slots as they are, then logs the customer,
                    // color and values.
                    case EGeometry.All:
                        // Joins the 16 values, each followed by a space, for the log line.
                        var strValue = values.Aggregate("", (current, refl) => current + (refl + " "));
                        var customerName = string.Format("{0} {1}",
                                                         string.IsNullOrEmpty(formulaRow.LASTNAME) ? "" : formulaRow.LASTNAME,
                                                         string.IsNullOrEmpty(formulaRow.FIRSTNAME) ? "" : "," + formulaRow.FIRSTNAME);

                        var colorDescription = string.IsNullOrEmpty(formulaRow.COLORDESC) ? "" : string.Format(" ({0})", formulaRow.COLORDESC);

                        var errorMsg = string.Format("Geometry set to type 'All' for customer [{0}] formula. Color: [{1}{2}] - Reflectances: [{3}]", customerName, formulaRow.COLORNAME, colorDescription, strValue);
                        Log.Info(string.Format(errorMsg));
                        refls045 = values;
                        wavelengths045 = wavelengths;
                        reflsSphereIncluded = values;
                        wavelengthsSphereIncluded = wavelengths;
                        reflsSphereExcluded = values;
                        wavelengthsSphereExcluded = wavelengths;
                        break;
                }
            }
            // Slots for geometries that had no rows stay null.
            var reflectanceSet = new ReflectanceSet(refls045, reflsSphereIncluded, reflsSphereExcluded, rColorGenInc, rColorGenExc, geometry);

            reflectanceSet.Wavelengths045 = wavelengths045;
            reflectanceSet.WavelengthsAlraLioSphereInc = wavelengthsSphereIncluded;
            reflectanceSet.WavelengthsAlraLioSphereExc = wavelengthsSphereExcluded;
            reflectanceSet.WavelengthsColorgenSphereInc = wavelengthColorGenInc;
            reflectanceSet.WavelengthsColorgenSphereExc = wavelengthColorGenExc;



            // Base uses BASE for both names with 0 as its third argument. The can size uses
            // CANSIZE for both names and BASEAMT as the volume.
            var formulaBase = new Base(formulaRow.BASE, formulaRow.BASE, 0);
            var canSize = new SoldaTix.CanSizes.CanSize(formulaRow.CANSIZE, formulaRow.CANSIZE, (float)formulaRow.BASEAMT, 0);
            formulaColorItem.FormulaFormulationInfo = new FormulaFormulationInfo(colorantFile, formulaBase, illuminant, canSize, reflectanceSet);
        }

        /// <summary>
        /// Maps the stored geometry code: 0 All, 1 Sphere_D8_I, 2 D45__0, 3 Colorgen_D8_I, 4 D0, 5
        /// Sphere_D8_E, 6 Colorgen_D8_E. Any other code throws ArgumentOutOfRangeException.
        /// </summary>
        private static EGeometry GeometryFromDatabase(short index)
        {
            switch (index)
            {
                case 0:
                    return EGeometry.All;
                case 1:
                    return EGeometry.Sphere_D8_I;
                case 2:
                    return EGeometry.D45__0;
                case 3:
                    return EGeometry.Colorgen_D8_I;
                case 4:
                    return EGeometry.D0;
                case 5:
                    return EGeometry.Sphere_D8_E;
                case 6:
                    return EGeometry.Colorgen_D8_E;
                default:
                    throw new ArgumentOutOfRangeException("index", "Index should be between 0 and 6");
            }
        }

        /// <summary>
        /// Fills the formula view for formulaID only when the view is empty or its first row has
        /// AUTOFORMULACODE set, so an already loaded view with a non-auto first row is reused as
        /// is. It then returns the formula's colorant rows from a separate query. A null
        /// customerFiles gets a fresh local dataset that the caller never sees; GetFormula always
        /// passes a non-null one.
        /// </summary>
        private static IEnumerable<CustomerFiles.COLORANTRow> LoadDatasetForFormulaId(string conStr, CustomerFiles customerFiles, Guid formulaID)
        {
            if (customerFiles == null)
            {
                customerFiles = new CustomerFiles();
            }
            if (customerFiles.CustomerFormulaView.Count == 0 || customerFiles.CustomerFormulaView[0].AUTOFORMULACODE)
            {
                using (var customerFormulaViewTableAdapter = new CustomerFilesTableAdapters.CustomerFormulaViewTableAdapter { Connection = { ConnectionString = conStr } })
                {
                    customerFormulaViewTableAdapter.Connection.ConnectionString = conStr;
                    // Constraints are switched off for the whole dataset before the view fill and
                    // stay off afterwards.
                    customerFiles.EnforceConstraints = false;
                    if (customerFormulaViewTableAdapter.Connection.State == System.Data.ConnectionState.Closed)
                    {
                        customerFormulaViewTableAdapter.Connection.Open();
                    }
                    customerFormulaViewTableAdapter.FillByFormulaId(customerFiles.CustomerFormulaView, formulaID);
                }
            }

            using (var adapter = new CustomerFilesTableAdapters.COLORANTTableAdapter { Connection = { ConnectionString = conStr } })
            {
                // The returned table is already filled, so disposing the adapter afterwards leaves
                // it usable.
                return adapter.GetDataByFormulaID(formulaID);
            }
        }

        /// <summary>
        /// Loads every UNITS row and picks in memory the one whose UNITID equals id; returns null
        /// when none matches.
        /// </summary>
        private static CustomerFiles.UNITSRow GetUnits(string conStr, Guid id)
        {
            using (var ta = new CustomerFilesTableAdapters.UNITSTableAdapter())
            {
                ta.Connection.ConnectionString = conStr;
                return ta.GetData().FirstOrDefault(unit => unit.UNITID.Equals(id));
            }
        }

        /// <summary>
        /// The DAO must still be alive. Works on the passed dataset, or on a new one when null, and
        /// fills it in place, so the dataset can carry rows from earlier calls.
        /// </summary>
        public IFormulaColorItem GetFormula(Guid formulaID, CustomerFiles customerFiles)
        {
            var formulaColorItem = new FormulaColorItem();
            var dao = _customerFilesDaoReference.Target as CustomerFilesDao;

            if (dao == null)
            {
                // Reached when the weakly held DAO has been garbage collected, because Target is
                // then null.
                throw new ApplicationException("The CustomerFilesDaoReference target is not of type 'CustomerFilesDao");
            }

            if (customerFiles == null)
            {
                customerFiles = new CustomerFiles();
            }

            // Must run before the view is indexed below, because this call is what fills
            // CustomerFormulaView.
            var colorant = LoadDatasetForFormulaId(dao.ConnectionString, customerFiles, formulaID);

            // Starts from the first view row and switches to the first row whose FORMULAID
            // matches; if none matches, the first row is used. An empty view makes this indexer
            // throw.
            var formulaRow = customerFiles.CustomerFormulaView[0];
            foreach (var form in customerFiles.CustomerFormulaView.Where(form => form.FORMULAID == formulaID))
            {
                formulaRow = form;
                break;
            }

            formulaColorItem.CanVolume = (float)formulaRow.BASEAMT;

            var color = Color.Empty;
            var isColorSquareSwatchVisible = System.Windows.Visibility.Hidden;
            // The swatch is made visible whenever R, G and B are all non-null, even if the color
            // ends up Empty.
            if (!formulaRow.IsRNull() && !formulaRow.IsBNull() && !formulaRow.IsGNull())
            {
                try
                {
                    // Negative components mean no color. Components above 255 make Color.FromArgb
                    // throw, and the catch turns that into Color.Empty too.
                    if (formulaRow.R < 0 || formulaRow.G < 0 || formulaRow.B < 0)
                    {
                        color = Color.Empty;
                    }
                    else
                    {
                        color = Color.FromArgb(formulaRow.R, formulaRow.G, formulaRow.B);
                    }
                }
                catch (Exception)
                {
                    color = Color.Empty;
                }
                isColorSquareSwatchVisible = Visibility.Visible;
            }
            // HexColor and Color come from the same computed color, so a negative or out-of-range
            // RGB gives Empty in both.
            formulaColorItem.ColorCollectionItem = new ColorCollectionItem()
                {
                    ColorCollection = formulaRow.COLORSRC,
                    Name = formulaRow.COLORNAME,
                    Number = formulaRow.COLORNUMBER,
                    PaintDatabase = formulaRow.SUPPLIER,
                    PaintDatabasePartNumber = formulaRow.DATABASEPARTNUMBER,
                    HexColor = ColorTranslator.ToHtml(color),
                    Base = formulaRow.BASE,
                    Product = formulaRow.PRODLINE,
                    CanSize = formulaRow.DEFAULTCAN,
                    CanVolume = formulaRow.BASEAMT,
                    Color = color,
                    ColorSwatchVisible = isColorSquareSwatchVisible
                };
            formulaColorItem.FormulaCode = formulaRow.FORMULACODE;
            // The customer ID is read only when AUTOFORMULACODE is false. If reading it throws,
            // the load goes on without the ID and logs a warning.
            if (!formulaRow.AUTOFORMULACODE)
            {
                try
                {
                    formulaColorItem.CustomerFileCustomerID = formulaRow.CUSTOMERID;
                }
                catch (Exception ex)
                {
                    Log.Warn("Customer record not found.", ex);
                }
            }
            formulaColorItem.CustomerFileFormulaID = formulaRow.FORMULAID;

            formulaColorItem.Option1Title = "Option 1";
            formulaColorItem.Option2Title = "Option 2";
            formulaColorItem.Option3Title = "Option 3";
            formulaColorItem.Option4Title = "Option 4";

            // USETYPE is split on '/' into substrates that take the first option slots. A
            // non-empty SHEEN and a non-empty PRODLINE each reserve one of the four slots, so 4, 3
            // or 2 substrates fit.
            if (!formulaRow.IsUSETYPENull())
            {
                var substrates = formulaRow.USETYPE.Split(new[] { '/' });
                var length = substrates.Length;
                var maxSubstrates = 4;

                if (!formulaRow.IsSHEENNull() && !string.IsNullOrEmpty(formulaRow.SHEEN))
                {
                    maxSubstrates--;
                }

                if (!formulaRow.IsPRODLINENull() && !string.IsNullOrEmpty(formulaRow.PRODLINE))
                {
                    maxSubstrates--;
                }

                // Empty substrates count against the limit but are skipped by
                // AddToNextAvailableOption, which then shifts the later ones to earlier slots.
                for (var i = 0; i < (length < maxSubstrates ? length : maxSubstrates); i++)
                {
                    AddToNextAvailableOption(formulaColorItem, substrates[i]);
                }


                // Extra substrates are joined back with '/' into the last substrate slot, starting
                // from the last substrate already placed there. Example: USETYPE A/B/C/D/E with
                // SHEEN set and no PRODLINE gives maxSubstrates 3, options A and B, then
                // Option3Value C/D/E, and SHEEN fills Option4Value.
                if (length > maxSubstrates)
                {
                    var tooMany = new System.Text.StringBuilder();
                    for (var i = maxSubstrates - 1; i < length; i++)
                    {
                        tooMany.Append(substrates[i]);
                        if (i < length - 1)
                        {
                            tooMany.Append("/");
                        }
                    }

                    // The slot that gets overwritten follows maxSubstrates: Option4Value for 4,
                    // Option3Value for 3, otherwise Option2Value.
                    if (maxSubstrates == 4)
                    {
                        formulaColorItem.Option4Value = tooMany.ToString();
                    }
                    else if (maxSubstrates == 3)
                    {
                        formulaColorItem.Option3Value = tooMany.ToString();
                    }
                    else
                    {
                        formulaColorItem.Option2Value = tooMany.ToString();
                    }
                }
            }

            // Sheen and then product line go after the substrates, each into the next empty slot.
            if (!formulaRow.IsSHEENNull() && !string.IsNullOrEmpty(formulaRow.SHEEN))
            {
                AddToNextAvailableOption(formulaColorItem, formulaRow.SHEEN);
            }

            if (!formulaRow.IsPRODLINENull() && !string.IsNullOrEmpty(formulaRow.PRODLINE))
            {
                AddToNextAvailableOption(formulaColorItem, formulaRow.PRODLINE);
            }

            // The identifier keeps BASE; only the display name switches to a non-empty ALTBASE.
            formulaColorItem.BaseIdentifierName = formulaRow.BASE;
            formulaColorItem.BaseDisplayName = formulaRow.BASE;
            if (!formulaRow.IsALTBASENull() && !string.IsNullOrEmpty(formulaRow.ALTBASE))
            {
                formulaColorItem.BaseDisplayName = formulaRow.ALTBASE;
            }

            formulaColorItem.CanSize = formulaRow.CANSIZE;
            formulaColorItem.DefaultCanSize = formulaRow.DEFAULTCAN;
            formulaColorItem.CanVolume = (float)formulaRow.BASEAMT;
            if (!formulaRow.IsBARCODENull())
            {
                formulaColorItem.BaseBarcode = formulaRow.BARCODE;
            }

            formulaColorItem.PigmentQuantityList = new System.Collections.ObjectModel.ObservableCollection<IPigmentQuantity>();

            // One delimiters instance is shared by the item and every pigment quantity.
            var delimiters = CreateDelimiters(dao.ConnectionString, formulaRow);
            formulaColorItem.Delimiters = delimiters;

            foreach (var row in colorant)
            {
                // Visible when R is non-null and R, G and B are all non-negative; only R is
                // checked for null.
                var isColorSquareVisible = (!row.IsRNull() && row.R >= 0 && row.G >= 0 && row.B >= 0);


                // ARGB is null when R is null, the HTML form of Color.Empty when any component is
                // negative, and otherwise the HTML form of the RGB color.
                var pigmentQuantity = new PigmentQuantity
                {
                    Delimiters=delimiters,
                    PigmentName = row.PIGMENTID,
                    MajorAmount = row.MAJOR,
                    MinorAmount = row.MINOR,
                    SubMinorAmount = row.SUBMINOR,
                    SubSubMinorAmount = row.SUBSUBMINOR,
                    IsColorSquareVisible = isColorSquareVisible,
                    ARGB = (row.IsRNull() ? null : (row.R < 0 || row.G < 0 || row.B < 0) ? ColorTranslator.ToHtml(Color.Empty) : ColorTranslator.ToHtml(Color.FromArgb(row.R, row.G, row.B)))
                };
                // Runs after the initializer, so the delimiters and the four part amounts are
                // already set on the object.
                pigmentQuantity.Amount = pigmentQuantity.CalculateVolumeFromParts();

                formulaColorItem.PigmentQuantityList.Add(pigmentQuantity);


            }

            EDatabaseType formulaType;
            // MODE is parsed case-insensitively against EDatabaseType, and Enum.TryParse also
            // accepts numeric strings. ColorMatch and Measure, matched exactly, map to Manual, and
            // any other value leaves the type Unknown.
            if (Enum.TryParse(formulaRow.MODE, true, out formulaType))
            {
                ((ColorCollectionItem)formulaColorItem.ColorCollectionItem).ColorCollectionDatabaseType = formulaType;
            }
            else if (formulaRow.MODE.Equals("ColorMatch"))
            {
                formulaType = ((ColorCollectionItem)formulaColorItem.ColorCollectionItem).ColorCollectionDatabaseType = EDatabaseType.Manual;
            }
            else if (formulaRow.MODE.Equals("Measure"))
            {
                formulaType = ((ColorCollectionItem)formulaColorItem.ColorCollectionItem).ColorCollectionDatabaseType = EDatabaseType.Manual;
            }
            else
            {
                formulaType = EDatabaseType.Unknown;
            }
            // Formulation info built from reflectances is added only for a known type, and a null
            // COLORANTFILE is passed as an empty string.
            if (formulaType != EDatabaseType.Unknown)
            {
                AddFormulaFormulationInfo(dao.ConnectionString, formulaRow.IsCOLORANTFILENull() ? "" : formulaRow.COLORANTFILE, customerFiles, formulaColorItem, formulaRow);
            }

            //803 Data
            if (!formulaRow.IsBASE803IDNull() && formulaColorItem.FormulaFormulationInfo != null)
            {
                // This line expects FormulaFormulationInfo to be set already. With an Unknown mode
                // it is not set, and the 803 base is skipped.
                formulaColorItem.FormulaFormulationInfo.Base = new Base803(formulaRow.BASE, formulaRow.BASE, 1, formulaRow.CALSETID, formulaRow.WHILECOLORANTID, formulaRow.TOPOFFCOLORANTID, (float)formulaRow.OVERFILLPERCENT, (float)formulaRow.PREFILLPERCENT);                
            }
            return formulaColorItem;
        }
    }
}
