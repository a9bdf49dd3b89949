/*
 * Reads and writes fandeck and formula-book databases through the native library wrappers
 * (CMRFandeck, MRFormBook, CUniversalRecord and the native vector types). Fandeck methods copy
 * reflectance data in and out in batches. The formula-book writer turns converter colors into
 * universal records. The readers turn formula-book records into color items, formulas, formula
 * designators, can sizes and menu selections. Nearly every native access sets the static
 * WombatConstants.IsGarroviaBusy flag before opening a database and clears it once the database is
 * closed, usually in a finally block. Formula-book items, can sizes and NameDat objects are cached
 * per database (or per path) for the life of the instance. Native vectors and wrappers are
 * disposed explicitly once their data has been copied out.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ColorLibWrapper.ColorSpace;
using log4net;
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.Fandeck;
using SoldaTix.Linking;
using SoldaTix.Paint;
using SoldaTix.ProductNames;
using SoldaTix.Utility;
using WombatLegacy.Crf;
using WombatLegacy.Dao;

#pragma warning disable 1591

namespace PriviDor.Dao
{
    public class GarroviaDao : IGarroviaDao
    {
        #region Instance Variables

        /// <summary>
        /// Each native formula record is read as this many colorant slots. All per-formula short
        /// and string arrays are sized from it, and the native arrays are read at indices 0 through
        /// 6.
        /// </summary>
        private const int MaxColorantsInFormula = 7;
        /// <summary>
        /// AddDefaultCans asks the formula-book configuration for can names at indices 0 through 9.
        /// </summary>
        private const int MaxCanSize = 10;
        /// <summary>
        /// Cache keyed by database path. Only GetFormulasForFormulaBookColorAndNumber uses it; the
        /// other readers build a fresh NameDat on each call.
        /// </summary>
        private readonly IDictionary<string, NameDat> _nameDats = new Dictionary<string, NameDat>();
        /// <summary>
        /// Formula-book items per database, filled by LoadFormulaBookItems on first request.
        /// Nothing in this class removes entries, so a database's colors, swatches and formula data
        /// are read from disk once per instance.
        /// </summary>
        private readonly IDictionary<IDatabase, IList<FormulaBookItem>>
            _formulaBookDatabaseToFormulaBookItems = new Dictionary<IDatabase, IList<FormulaBookItem>>();
        /// <summary>
        /// Can sizes per database, filled by LoadCanSizes. A database whose open failed has no
        /// entry here, so it is tried again on the next request.
        /// </summary>
        private readonly IDictionary<IDatabase, IList<ICanSize>>
            _databasesToCanSizes = new Dictionary<IDatabase, IList<ICanSize>>();
        /// <summary>
        /// Finds the fandecks linked to a formula book and maps formula-book numbers to fandeck
        /// numbers; used when resolving swatch colors.
        /// </summary>
        private readonly ILinker _linker;
        /// <summary>
        /// Source of every database list this class exposes; the lookups by path search these
        /// lists.
        /// </summary>
        private readonly IInstalledDatabasesDao _installedDatabasesDao;

        #endregion

        #region Constructor

        /// <summary>
        /// Stores both dependencies as given; neither is checked for null here.
        /// </summary>
        public GarroviaDao(ILinker linker, IInstalledDatabasesDao installedDatabasesDao)
        {
            _linker = linker;
            _installedDatabasesDao = installedDatabasesDao;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the dao's list directly, the same list that FandeckDatabases returns.
        /// </summary>
        public IList<IDatabase> FandeckDatabaseList
        {
            get { return _installedDatabasesDao.GetFandeckDatabases(); }
        }

        /// <summary>
        /// Wraps the dao's result in a new List, so adding to or removing from the returned list
        /// leaves the dao's list alone. FormulaBookDatabases hands out the dao's list as is.
        /// </summary>
        public IList<IDatabase> FormulaBookDatabaseList
        {
            get { return new List<IDatabase>(_installedDatabasesDao.GetFormulaBookDatabases()); }
        }

        /// <summary>
        /// Passed to each FormulaAmountConverter built when formulas are read, to control rounding
        /// of converted amounts.
        /// </summary>
        public bool FormulaRounding { get; set; }

        #endregion

        #region Garrovia Fandeck Creation

        /// <summary>
        /// Creates an empty fandeck database in the given folder. The finally block disposes the
        /// native object even when CreateNewDatabase throws. The busy flag is not touched here.
        /// </summary>
        public void CreateGarroviaFandeck(string fandeckOutputFolder)
        {
            var cmrFandeck = new CMRFandeck();
            try
            {
                cmrFandeck.CreateNewDatabase(fandeckOutputFolder);
            }
            finally
            {
                cmrFandeck.Dispose();
            }
        }

        /// <summary>
        /// Opens an existing fandeck and appends the given colors. Each color is copied into a
        /// native fandeck_color_wrap, collected in a native vector and written in batches.
        /// progressReporter is advanced once per color.
        /// </summary>
        public void AddGarroviaFandeckColors(string fandeckDirectory, IList<FandeckColor> fandeckColors, 
            IProgressReporter progressReporter)
        {
            using (var cmrFandeck = new CMRFandeck())
            {
                try
                {
                    // The flag is raised before the open. The outer finally closes the database
                    // and clears the flag even if the open or a write throws.
                    WombatConstants.IsGarroviaBusy = true;
                    cmrFandeck.OpenDatabase(fandeckDirectory);
                    // Native vector that collects the batch; the inner finally disposes it after
                    // the last write.
                    var fandeckDatas = new vectorfandeckdata();
                    try
                    {
                        var numRecords = 0;

                        foreach (var fandeckColor in fandeckColors)
                        {
                            var vCol = new fandeck_color_wrap();
                            try
                            {
                                vCol.setName(fandeckColor.Name);
                                vCol.setNumber(fandeckColor.Number);
                                vCol.setNativeReflsGeometry((int) fandeckColor.NativeGeometry);
                                // The number of reflectance points comes from
                                // GetNativeReflectances. For each index j, the j-th value of the
                                // 0/45, alralio-included and colorgen geometry sets is narrowed to
                                // float and stored in the matching native float array.
                                for (var j = 0; j < fandeckColor.GetNativeReflectances().Count(); j++)
                                {
                                    PriviDor.floatArray_setitem(vCol.refls_0_45, j,
                                                     (float)fandeckColor.GetReflectances16(EGeometry.GEOMETRY_0_45)[j]);
                                    PriviDor.floatArray_setitem(vCol.refls_alralioIncluded, j,
                                                     (float)fandeckColor.GetReflectances16(EGeometry.GEOMETRY_ALRALIO_INCLUDED)[j]);
                                    PriviDor.floatArray_setitem(vCol.refls_colorgenIncluded, j,
                                                     (float)fandeckColor.GetReflectances16(EGeometry.GEOMETRY_COLORGEN)[j]);
                                }
                                fandeckDatas.Add(vCol);
                                progressReporter.IncrementProgress();
                            }
                            finally
                            {
                                // Each wrapper is disposed in finally after it has been added to
                                // the vector, including when copying its data throws.
                                if (vCol != null)
                                {
                                    vCol.Dispose();
                                }
                            }
                            // numRecords is tested before it is incremented, so a flush happens
                            // when the tested value reaches 5001. Trace: colors 1..5002 see values
                            // 0..5001, and the 5002nd triggers the write. Every full batch
                            // therefore holds 5002 colors. After the write the vector is cleared
                            // and the counter reset.
                            if (numRecords++ > 5000)
                            {
                                cmrFandeck.AddFandeckColors(fandeckDatas);
                                fandeckDatas.Clear();
                                numRecords = 0;
                            }
                        }
                        // Writes whatever remains after the last full batch. This call also runs
                        // with an empty vector, for example when fandeckColors is empty.
                        cmrFandeck.AddFandeckColors(fandeckDatas);
                    }
                    finally
                    {
                        fandeckDatas.Dispose();
                    }
                }
                finally
                {
                    cmrFandeck.CloseDatabase();
                    WombatConstants.IsGarroviaBusy = false;
                }
            }
        }

        #endregion

        #region Loading Databases

        /// <summary>
        /// Returns the first installed formula book whose Path equals databasePath under
        /// string.Equals, which is ordinal and case-sensitive. Returns null when none matches.
        /// </summary>
        public IDatabase FormulaBookAtPath(string databasePath)
        {
            return FormulaBookDatabases.FirstOrDefault(
                formulaBookDatabase => (formulaBookDatabase.Path.Equals(databasePath)));
        }

        /// <summary>
        /// Same path lookup as FormulaBookAtPath, but over the color-matching databases from
        /// PaintDatabases.
        /// </summary>
        public IDatabase PaintDatabaseAtPath(string databasePath)
        {
            return PaintDatabases.FirstOrDefault(database => (database.Path.Equals(databasePath)));
        }

        #endregion

        #region Saving Databases

        /// <summary>
        /// Writes one universal record per converter color into the formula book in the NameDat
        /// directory. Returns false if Initialize, OpenDatabase or an AddRecord call fails. A color
        /// with a fourth menu option throws ApplicationException. Otherwise returns true. Formulas
        /// whose colorants all come out zero are logged and skipped, and do not count as failures.
        /// </summary>
        public bool AddGarroviaFormulaBookColors(string formulaBookName,
                                              IMatchriteDatabaseConverterData matchriteDatabaseConverterData,
                                              IDelimiters delimiters,
                                              IConversionLogger formulaBookLogger, bool isCrfFormulaBook)
        {
            var success = true;
            using (var converter = new FormulaBookDatabase(delimiters.NameDatDirectory))
            {
                // A failed Initialize returns before IsGarroviaBusy is set. A failed open clears the
                // flag before returning.
                if (!converter.Initialize())
                {
                    return false;
                }

                WombatConstants.IsGarroviaBusy = true;
                var openedSuccessfully = converter.OpenDatabase();
                if (!openedSuccessfully)
                {
                    WombatConstants.IsGarroviaBusy = false;
                    return false;
                }

                // NOTE: For whatever reason, the fb factory reads the colors backwards so they output non-sequentially
                // this is the simplest way to create the fb in the correct order
                foreach (var item in Enumerable.Reverse(matchriteDatabaseConverterData.MatchriteDatabaseColors))
                {
                    // A fresh native record is used for each color and is disposed in finally,
                    // including on the Option4 throw and on break.
                    var universalRecord = new CUniversalRecord();
                    try
                    {
                        universalRecord.ClearDataRecord();
                        universalRecord.SetColorName(item.FormulaColorItem.ColorCollectionItem.Name);
                        universalRecord.SetColorNumber(item.FormulaColorItem.ColorCollectionItem.Number);
                        universalRecord.SetFormulaBookName(formulaBookName);
                        // Menu options 1 to 3 map to use, sheen and quality, and each is set only
                        // when non-empty. An empty option leaves whatever ClearDataRecord set.
                        if (!string.IsNullOrEmpty(item.FormulaColorItem.Option1Value))
                        {
                            universalRecord.SetUse(item.FormulaColorItem.Option1Value);
                        }
                        if (!string.IsNullOrEmpty(item.FormulaColorItem.Option2Value))
                        {
                            universalRecord.SetSheen(item.FormulaColorItem.Option2Value);
                        }
                        if (!string.IsNullOrEmpty(item.FormulaColorItem.Option3Value))
                        {
                            universalRecord.SetQuality(item.FormulaColorItem.Option3Value);
                        }
                        // A fourth option cannot be stored. The database is closed and the busy
                        // flag cleared, then this throws out of the loop after the records already added.
                        if (!string.IsNullOrEmpty(item.FormulaColorItem.Option4Value))
                        {
                            converter.CloseDatabase();
                            WombatConstants.IsGarroviaBusy = false;
                            throw new ApplicationException("Formula Books do not support more than 3 menu options");
                        }
                        // A popup message that is missing or not numeric parses to 0, so the
                        // record stores spare 0 and message id 0.
                        int popupMessageIndex;
                        int.TryParse(item.FormulaColorItem.PopupMessage, out popupMessageIndex);
                        universalRecord.SetSpare(popupMessageIndex);
                        universalRecord.SetMessageID(popupMessageIndex);
                        // The can-size index is the position of the color's can name in
                        // CanNameVolumeList, compared case-insensitively. An unknown name gives
                        // the list's count.
                        universalRecord.SetCanSize(GetCanSizeIndex(item.FormulaColorItem.CanSize,
                                                                           matchriteDatabaseConverterData.CanNameVolumeList));
                        // A positive mask lists the allowed cans. Bits 0x01..0x10 set availability
                        // for cans 0 to 4, and cans 5 to 15 are switched off. The mask itself goes
                        // into MiscFlag. Example: mask 0x05 enables cans 0 and 2 only.
                        if (item.CanSizeBitMask > 0)
                        {
                            universalRecord.SetCanAvailability(0, (item.CanSizeBitMask & 0x01) > 0);
                            universalRecord.SetCanAvailability(1, (item.CanSizeBitMask & 0x02) > 0);
                            universalRecord.SetCanAvailability(2, (item.CanSizeBitMask & 0x04) > 0);
                            universalRecord.SetCanAvailability(3, (item.CanSizeBitMask & 0x08) > 0);
                            universalRecord.SetCanAvailability(4, (item.CanSizeBitMask & 0x10) > 0);
                            for (var canIndex = 5; canIndex < 16; canIndex++)
                            {
                                universalRecord.SetCanAvailability(canIndex, false);
                            }
                            universalRecord.SetMiscFlag(item.CanSizeBitMask);
                            universalRecord.SetConfigSpare(1);
                            universalRecord.SetUsesDistinctCansizes(true);
                        }
                        else
                        {
                            // With no mask, cans 0 to 2 are enabled and the rest disabled.
                            // MiscFlag and ConfigSpare become 0, and SetUsesDistinctCansizes is
                            // left unset.
                            for (var canIndex = 0; canIndex < 3; canIndex++)
                            {
                                universalRecord.SetCanAvailability(canIndex, true);
                            }
                            for (var canIndex = 3; canIndex < 16; canIndex++)
                            {
                                universalRecord.SetCanAvailability(canIndex, false);
                            }
                            universalRecord.SetMiscFlag(0);
                            universalRecord.SetConfigSpare(0);
                        }
                        // Unit labels come from the delimiters. Null strings become "" or "none"
                        // depending on the field, so the native setters never receive null.
                        // MajorTitle is passed through without that substitution.
                        universalRecord.SetBaseName(item.FormulaColorItem.BaseDisplayName);
                        universalRecord.SetMajorTitle(delimiters.MajorTitle);
                        universalRecord.SetMajorUnit(delimiters.MajorUnit);
                        universalRecord.SetMajorPrefix(delimiters.MajorPrefix ?? "");
                        universalRecord.SetMajorSuffix(delimiters.MajorSuffix ?? "");
                        universalRecord.SetMinorTitle(delimiters.MinorTitle ?? "");
                        // CRF formula books take their minor unit from the converter data; other
                        // books take it from the delimiters.
                        universalRecord.SetMinorUnit(isCrfFormulaBook ? (int)matchriteDatabaseConverterData.MinorUnit : (int)delimiters.MinorUnit);
                        universalRecord.SetMinorPrefix(delimiters.MinorPrefix ?? "none");
                        universalRecord.SetMinorSuffix(delimiters.MinorSuffix ?? "none");
                        var subMinorUnitValue = matchriteDatabaseConverterData.SubMinorUnit;
                        // The converter's sub-minor unit is capped at 2, so 3 or more is written
                        // as 2. The capped value is used only for CRF books. The sub-sub-minor
                        // unit below is capped the same way.
                        if (subMinorUnitValue > 2)
                        {
                            subMinorUnitValue = 2;
                        }
                        universalRecord.SetSubMinorTitle(delimiters.SubMinorTitle ?? "");
                        universalRecord.SetSubMinorUnit(isCrfFormulaBook ? (int)subMinorUnitValue : (int)delimiters.SubMinorUnit);
                        universalRecord.SetSubMinorPrefix(delimiters.SubMinorPrefix ?? "");
                        universalRecord.SetSubMinorSuffix(delimiters.SubMinorSuffix ?? "none");
                        var subSubMinorUnitValue = matchriteDatabaseConverterData.SubSubMinorUnit;
                        if (subSubMinorUnitValue > 2)
                        {
                            subSubMinorUnitValue = 2;
                        }
                        universalRecord.SetSubSubMinorTitle(delimiters.SubSubMinorTitle ?? "");
                        universalRecord.SetSubSubMinorUnit(isCrfFormulaBook ? (int)subSubMinorUnitValue : (int)delimiters.SubSubMinorUnit);
                        universalRecord.SetSubSubMinorPrefix(delimiters.SubSubMinorPrefix ?? "none");
                        universalRecord.SetSubSubMinorSuffix(delimiters.SubSubMinorSuffix ?? "none");
                        universalRecord.SetTerminationString(delimiters.TerminationString ?? "none");

                        // Next free colorant slot in the record. It only advances for colorants
                        // that are written, so skipped zero colorants leave no gaps. Example:
                        // amounts [0, 5, 3] go to slots 0 and 1.
                        var currentPigment = 0;
                        foreach (var pigmentQuantity in item.FormulaColorItem.PigmentQuantityList)
                        {
                            // CRF quantities already hold parts, so a colorant is skipped when all
                            // four parts are zero.
                            if (isCrfFormulaBook)
                            {
                                if (pigmentQuantity.MajorAmount == 0 && pigmentQuantity.MinorAmount == 0 &&
                                    pigmentQuantity.SubMinorAmount == 0 && pigmentQuantity.SubSubMinorAmount == 0)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                // Non-CRF colorants carry a volume. Zero volume is skipped without
                                // logging. Otherwise GetPartsFromVolume fills the four part
                                // amounts on the same object from the delimiters. A nonzero volume
                                // whose parts all come out zero is logged and skipped.
                                if (pigmentQuantity.Amount == 0)
                                {
                                    continue;
                                }
                                pigmentQuantity.GetPartsFromVolume(delimiters);
                                if (pigmentQuantity.MajorAmount == 0 && pigmentQuantity.MinorAmount == 0 &&
                                    pigmentQuantity.SubMinorAmount == 0 && pigmentQuantity.SubSubMinorAmount == 0)
                                {
                                    formulaBookLogger.LogWarning(
                                        string.Format(
                                            "Colorant skipped (zero quantity) for colorant [{0}] in formula [{1}]/[{2}]/[{3}]",
                                            pigmentQuantity.PigmentName,
                                            item.FormulaColorItem.ColorCollectionItem.Name,
                                            item.FormulaColorItem.ColorCollectionItem.Number,
                                            item.FormulaColorItem.ColorCollectionItem.Product));
                                    continue;
                                }
                            }
                            universalRecord.SetColorantName(currentPigment, pigmentQuantity.PigmentName);
                            universalRecord.SetMajorQuantity(currentPigment, (int)pigmentQuantity.MajorAmount);
                            universalRecord.SetMinorQuantity(currentPigment, (int)pigmentQuantity.MinorAmount);
                            universalRecord.SetSubMinorQuantity(currentPigment, (int)pigmentQuantity.SubMinorAmount);
                            universalRecord.SetSubSubMinorQuantity(currentPigment, (int)pigmentQuantity.SubSubMinorAmount);
                            currentPigment++;
                        }
                        // If a formula had colorants but none reached a slot, it is logged and not
                        // added. A formula with an empty colorant list is still added. A failed
                        // AddRecord stops the loop and makes the method return false.
                        if (item.FormulaColorItem.PigmentQuantityList.Count > 0 && currentPigment == 0)
                        {
                            formulaBookLogger.LogWarning(
                                string.Format(
                                    "Formula skipped (all colorants specified have 0 volume) for formula name:[{0}] number:[{1}]/[{2}]",
                                    item.FormulaColorItem.ColorCollectionItem.Name, item.FormulaColorItem.ColorCollectionItem.Number, item.FormulaColorItem.ColorCollectionItem.Product
                                    ));
                        }
                        else if (!converter.AddRecord(universalRecord))
                        {
                            success = false;
                            break;
                        }
                }
                    finally
                    {
                        if (universalRecord != null)
                        {
                            universalRecord.Dispose();
                        }
                    }
                }
                // Runs after a normal finish and after break. Records added before a failure stay
                // in the database.
                converter.CloseDatabase();
                WombatConstants.IsGarroviaBusy = false;
            }
            return success;
        }

        /// <summary>
        /// TakeWhile counts the entries before the first case-insensitive name match, so the count
        /// is the match's index. Example: [QUART, GALLON], "gallon" gives 1. "liter" gives 2, the
        /// list count.
        /// </summary>
        private static int GetCanSizeIndex(string canSize, IList<CanNameVolume> canSizeList)
        {
            var number = canSizeList.TakeWhile(can => (!StringUtils.EqualsIgnoreCase(can.Name, canSize))).Count();
            return number;
        }

        #endregion

        #region Query Methods

        /// <summary>
        /// Pass-through to the installed-databases dao, the same as FandeckDatabaseList.
        /// </summary>
        public IList<IDatabase> FandeckDatabases
        {
            get { return _installedDatabasesDao.GetFandeckDatabases(); }
        }

        #region Databases

        public IList<IDatabase> FormulaBookDatabases
        {
            get { return _installedDatabasesDao.GetFormulaBookDatabases(); }
        }

        public bool IsFormulaBookLinked(IDatabase formulaBookDatabase)
        {
            return false;
        }

        public List<IDatabase> GetLinkedDatabaseFor(IDatabase database)
        {
            var databases = new List<IDatabase>();
            return databases;
        }

        #endregion

        /// <summary>
        /// A new MRConfig is created and disposed on every read, so each access queries the native
        /// configuration again.
        /// </summary>
        public uint CboNumber
        {
            get
            {
                using (var mrConfig = new MRConfig())
                {
                    return mrConfig.GetCBO();
                }
            }
        }

        #region Data

        /// <summary>
        /// The color-matching databases; PaintDatabaseAtPath searches this list.
        /// </summary>
        public IList<IDatabase> PaintDatabases
        {
            get { return _installedDatabasesDao.GetColorMatchingDatabases(); }
        }

        public IList<IDatabase> ScreenSaverDatabases
        {
            get { return _installedDatabasesDao.GetScreenSaverDatabases(); }
        }

        public IList<IDatabase> LogoDatabases
        {
            get { return _installedDatabasesDao.GetLogoDatabases(); }
        }

        #endregion

        #region Fandeck

        /// <summary>
        /// Loads every color of a fandeck database through the factory. Non-fandeck databases are
        /// rejected before anything is opened. Progress events fire only when both handlers are
        /// non-null. Percentages run from 0 to 50, so a caller can use the remaining half for later
        /// work.
        /// </summary>
        public List<FandeckColor> LoadFandeckColors(IFandeckColorFactory fandeckColorFactory, 
                                                          IDatabase database,
                                                          GenericEventWithIntHandler onUpdatePercentComplete,
                                                          GenericEventWithStringHandler onUpdateBusyMessage,
                                                          string analyzingDatabaseStatus,
                                                          string preparingToConvertStatus,
                                                          string readingRecordStatus)
        {
            if (database.Type != EDatabaseType.Fandeck)
            {
                throw new ApplicationException("IDatabase type [" +
                    database.Type + "] does not support loading of Fandeck");
            }
            var fandeckColors = new List<FandeckColor>();
            // These three 16-element buffers are refilled for each native record, and the same
            // arrays are passed to the factory for every color.
            var refl0_45 = new float[16];
            var refl_alralio_inc = new float[16];
            var refl_colorgen_inc = new float[16];
            var reportProgress = onUpdateBusyMessage != null && onUpdatePercentComplete != null;
            using (var fan = new CMRFandeck())
            {
                try
                {
                    WombatConstants.IsGarroviaBusy = true;
                    fan.OpenDatabase(database.Path);
                    if (reportProgress)
                    {
                        onUpdateBusyMessage.FireEvent(analyzingDatabaseStatus);
                    }
                    using (var fandeckDatas = new vectorfandeckdata())
                    {
                        // All records are read into the native vector in one call. The database is
                        // then closed and the flag cleared before conversion starts; the finally
                        // block closes again.
                        fan.GetFandeckColors(fandeckDatas);
                        fan.CloseDatabase();
                        WombatConstants.IsGarroviaBusy = false;
                        var count = fandeckDatas.Count;
                        if (reportProgress)
                        {
                            onUpdateBusyMessage.FireEvent(string.Format(preparingToConvertStatus, count));
                        }
                        var iColor = 0;

                        foreach (var fandeckData in fandeckDatas)
                        {
                            {
                                for (var i = 0; i < refl0_45.Length; i++)
                                {
                                    refl0_45[i] = PriviDor.floatArray_getitem(fandeckData.refls_0_45, i);
                                    refl_alralio_inc[i] = PriviDor.floatArray_getitem(fandeckData.refls_alralioIncluded, i);
                                    refl_colorgen_inc[i] = PriviDor.floatArray_getitem(fandeckData.refls_colorgenIncluded, i);
                                }
                                var nativeGeometry = fandeckData.getNativeReflsGeometry();
                                var fandeckColor =
                                    fandeckColorFactory.CreateFandeckColor(fandeckData.getName(), fandeckData.getNumber(),
                                                                           fandeckData.getIndex(),
                                                                           (EGeometry)nativeGeometry,
                                                                           refl0_45, refl_alralio_inc,
                                                                           refl_colorgen_inc);
                                fandeckColors.Add(fandeckColor);
                                iColor++;
                                if (reportProgress)
                                {
                                    // Progress is reported on every 13th color, scaled to half the
                                    // range. Example: count 260, iColor 130 gives fraction 0.5,
                                    // percent 25, and 130 % 13 == 0 fires. With count 0 the loop
                                    // body never runs, so there is no division by zero.
                                    var fraction = (float)iColor / count;
                                    var percent = fraction * 50;
                                    if ((iColor % 13) == 0)
                                    {
                                        onUpdatePercentComplete.FireEvent((int)percent);
                                        onUpdateBusyMessage.FireEvent(string.Format(readingRecordStatus, iColor, count));
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    fan.CloseDatabase();
                    WombatConstants.IsGarroviaBusy = false;
                }
            }
            return fandeckColors;
        }

        #endregion

        #region FormulaBook

        /// <summary>
        /// Builds a new NameDat from the database path on every call; nothing here caches it.
        /// </summary>
        public IDelimiters GetDelimiters(IDatabase database)
        {
            return new NameDat(database.Path);
        }

        /// <summary>
        /// Passes null handlers, so the full overload reports no progress and ignores the three
        /// empty status strings.
        /// </summary>
        public IList<IColorItem> GetColorsItemsFormulasForFormulaBook(IDatabase database,
                                                                      out IDictionary<IColorItem, IList<Formula>> formulas,
                                                                      out int totalFormulas)
        {
            return GetColorsItemsFormulasForFormulaBook(database, null, null, "", "", "",
                out formulas, out totalFormulas);
        }

        /// <summary>
        /// Reads every color and all its formulas from a formula book. Colorant names, can sizes
        /// and FormulaDisplay.xml pigment colors are loaded first, while the book is open. The
        /// names are then copied into a native vector and the book is closed. Formulas are built
        /// from that vector. The out dictionary maps each returned ColorItem to its formulas, and
        /// totalFormulas counts them all.
        /// </summary>
        public IList<IColorItem> GetColorsItemsFormulasForFormulaBook(IDatabase database,
            GenericEventWithIntHandler onUpdatePercentComplete,
            GenericEventWithStringHandler onUpdateBusyMessage,
            string analyzingDatabaseStatus,
            string preparingToConvertStatus,
            string readingRecordStatus,
            out IDictionary<IColorItem, IList<Formula>> formulas, out int totalFormulas)
        {
            var colors = new List<IColorItem>();
            formulas = new Dictionary<IColorItem, IList<Formula>>();
            totalFormulas = 0;
            var reportProgress = onUpdateBusyMessage != null && onUpdatePercentComplete != null;
            using (var formBook = new MRFormBook())
            {
                try
                {
                    WombatConstants.IsGarroviaBusy = true;
                    formBook.OpenDataBase(database.Path);
                    if (reportProgress)
                    {
                        onUpdateBusyMessage.FireEvent(analyzingDatabaseStatus);
                    }
                    var colorantNames = LoadFormulaBookColorants(formBook);
                    var availableDisplayPigments = LoadFormulaDisplayFile(database.Path);
                    var pigmentsElement = GetFormulaDisplayAvailablePigmentsElement(availableDisplayPigments);
                    var canSizes = GetCanSizesForFormulaBook(formBook, database);
                    // delimiters and nameDat are two separate NameDat objects built from the same
                    // path; one goes to the pigment conversion, the other into each Formula.
                    var delimiters = GetDelimiters(database);
                    var nameDat = new NameDat(database.Path);

                    var vectFBName = new vectorfbname();
                    try
                    {
                        formBook.GetColorsNames(vectFBName);
                        formBook.CloseFB();
                        int iColorItem = 0;
                        var nColorItems = vectFBName.Count;
                        if (reportProgress)
                        {
                            onUpdateBusyMessage.FireEvent(string.Format(preparingToConvertStatus, nColorItems));
                        }
                        // The flag is cleared here because the book closed above. The per-color
                        // conversion below only reads the native vector, which stays alive until
                        // the finally disposes it.
                        WombatConstants.IsGarroviaBusy = false;
                        foreach (var formulaBookColor in vectFBName)
                        {
                            var name = formulaBookColor.getName();
                            var number = formulaBookColor.getNumber();
                            var cItem = new ColorItem(name, number, database.Name, database.Part, database.Type);
                            var formulasList = new List<Formula>();
                            colors.Add(cItem);
                            iColorItem++;
                            if (reportProgress)
                            {
                                var fraction = (float)iColorItem / nColorItems;
                                var percent = fraction * 50;
                                // Reports on every third color, with the same 0 to 50 scale as the
                                // fandeck loader.
                                if ((iColorItem % 3) == 0)
                                {
                                    onUpdatePercentComplete.FireEvent((int)percent);
                                    onUpdateBusyMessage.FireEvent(string.Format(readingRecordStatus, iColorItem, nColorItems));
                                }
                            }
                            foreach (var formulaData in formulaBookColor.getFormulaData())
                            {
                                var productLine = formulaData.getProductLine();
                                var costs = new float[3];
                                var ishot1 = new short[MaxColorantsInFormula];
                                var ishot2 = new short[MaxColorantsInFormula];
                                var ihalf_shot_flag = new short[MaxColorantsInFormula];
                                var iquarter_shot_flag = new short[MaxColorantsInFormula];
                                var colorants = new string[MaxColorantsInFormula];
                                var displayColor = new string[MaxColorantsInFormula];
                                for (var j = 0; j < MaxColorantsInFormula; j++)
                                {
                                    ishot1[j] = PriviDor.shortArray_getitem(formulaData.ishot1, j);
                                    ishot2[j] = PriviDor.shortArray_getitem(formulaData.ishot2, j);
                                    ihalf_shot_flag[j] = PriviDor.shortArray_getitem(formulaData.ihalf_shot_flag, j);
                                    iquarter_shot_flag[j] = PriviDor.shortArray_getitem(formulaData.iquarter_shot_flag, j);
                                    var colorantId = PriviDor.shortArray_getitem(formulaData.icolorant, j);
                                    // A negative colorant id marks an empty slot, leaving a null
                                    // name and null display color there;
                                    // ConvertToPigmentQuantityList later skips such slots. Other
                                    // ids index the colorant-name array loaded from the book.
                                    if (colorantId >= 0)
                                    {
                                        var colorantName = colorantNames[colorantId];
                                        colorants[j] = colorantName;
                                        displayColor[j] = GetRGBColorForPigment(pigmentsElement, colorantName);
                                    }
                                }
                                var quantity = formulaData.iquantity;
                                var misc_flags = formulaData.imisc_flags;
                                var iMessageID = formulaData.imessageID;
                                for (var j = 0; j < costs.Length; j++)
                                {
                                    costs[j] = PriviDor.floatArray_getitem(formulaData.fcost, j);
                                }
                                // A formula's iquantity holds a can Number. First throws
                                // InvalidOperationException when no loaded can has that number.
                                var canSize = canSizes.First(can => (can.Number == quantity));
                                var pigmentQuantityList = ConvertToPigmentQuantityList(colorants,
                                                                                       displayColor,
                                                                                       ishot1,
                                                                                       ishot2,
                                                                                       ihalf_shot_flag,
                                                                                       iquarter_shot_flag, delimiters);
                                // Menu options are parsed from the product line string and stored
                                // with the formula.
                                var productOptions = FormulaBookProductLineParser.GetProductOptions(productLine);
                                formulasList.Add(new Formula(productLine, costs, misc_flags, pigmentQuantityList,
                                                             canSize, formulaData.getBase(), nameDat, iMessageID, productOptions));
                                totalFormulas++;
                            }
                            formulas[cItem] = formulasList;
                        }
                    }
                    finally
                    {
                        vectFBName.Dispose();
                    }
                }
                finally
                {
                    formBook.CloseFB();
                    WombatConstants.IsGarroviaBusy = false;
                }
            }
            return colors;
        }

        /// <summary>
        /// Reads only the color names and numbers, without formulas. The book is closed and the
        /// flag cleared as soon as the names are in the native vector.
        /// </summary>
        public IList<IColorItem> GetColorsItemsForFormulaBook(IDatabase database)
        {
            var colors = new List<IColorItem>();
            using (var formBook = new MRFormBook())
            {
                try
                {
                    WombatConstants.IsGarroviaBusy = true;
                    formBook.OpenDataBase(database.Path);
                    var fbVectName = new vectorfbname();
                    try
                    {
                        formBook.GetColorsNames(fbVectName);
                        formBook.CloseFB();
                        WombatConstants.IsGarroviaBusy = false;
                        // AddRange enumerates the lazy Select chain at once, so every getName and
                        // getNumber call runs before the finally disposes the vector.
                        colors.AddRange(fbVectName
                                            .Select(formulaBookColor => 
                                                new {formulaBookColor, name = formulaBookColor.getName() })
                                            .Select(c => new { c, number = c.formulaBookColor.getNumber() })
                                            .Select(c => new ColorItem(c.c.name, c.number, 
                                                database.Name, database.Part, database.Type)));
                    }
                    finally
                    {
                        fbVectName.Dispose();
                    }
                }
                finally
                {
                    formBook.CloseFB();
                    WombatConstants.IsGarroviaBusy = false;
                }
            }
            return colors;
        }

        /// <summary>
        /// Builds one designator per formula (product) of each matching color, using cached items
        /// and can sizes. The filter is lower-cased and matched as a substring of the lower-cased
        /// name or number; an empty filter keeps every color. Example: "blu" matches "Sky Blue".
        /// </summary>
        public IList<FormulaDesignator> GetFormulaDesignatorsForAllProductsForFormulaBook(IDatabase database,
              string nameNumberSearchFilter, IProductNames productNames, IFandeckDao fandeckDao)
        {
            var formulaDesignatorsForColorAndProduct = new List<FormulaDesignator>();

            var formulaBookItems = GetFormulaBookItems(database, fandeckDao);
            var canSizes = GetCanSizes(database);

            var searchFilter = nameNumberSearchFilter.ToLower();
            foreach (var formulaBookItem in formulaBookItems)
            {
                var name = formulaBookItem.ColorName;
                var number = formulaBookItem.ColorNumber;
                var color = formulaBookItem.ColorSwatch;
                if (!string.IsNullOrEmpty(searchFilter)
                    && !name.ToLower().Contains(searchFilter)
                    && !number.ToLower().Contains(searchFilter))
                {
                    continue;
                }
                var productSpecificFormulaDesignators = CreateFormulaDesignatorsForColorAndAllProducts
                    (canSizes, formulaBookItem.FormulaDatas, productNames, name, number, color, database);
                formulaDesignatorsForColorAndProduct.AddRange(productSpecificFormulaDesignators);
            }
            return formulaDesignatorsForColorAndProduct;
        }

        /// <summary>
        /// Same color filter as the all-products variant. For each color it keeps only the first
        /// formula whose parsed options equal optionSelections, and colors with no such formula are
        /// dropped by the null check at the end.
        /// </summary>
        public IList<FormulaDesignator> GetFormulaDesignatorsForFormulaBook(IDatabase database,
            string nameNumberSearchFilter,
            IList<string> optionSelections, string productLineName, IFandeckDao fandeckDao)
        {
            var formulaDesignatorsForColorAndProduct = new List<FormulaDesignator>();
            
            var formulaBookItems = GetFormulaBookItems(database, fandeckDao);
            var canSizes = GetCanSizes(database);
            var searchFilter = nameNumberSearchFilter.ToLower();
            
            // Each Select wraps the previous anonymous object, so the original item is reached
            // through c.c.c, the number through c.c and the swatch through c.
            formulaDesignatorsForColorAndProduct.AddRange(
                formulaBookItems
                    .Select(formulaBookColor => 
                        new { formulaBookColor, colorName = formulaBookColor.ColorName })
                    .Select(c => new { c, colorNumber = c.formulaBookColor.ColorNumber })
                    .Select(c => new { c, color = c.c.formulaBookColor.ColorSwatch })
                    .Where(c => (string.IsNullOrEmpty(searchFilter)
                                 || c.c.c.colorName.ToLower().Contains(searchFilter)
                                 || c.c.colorNumber.ToLower().Contains(searchFilter)))
                     .Select(c => CreateFormulaDesignatorForColorAndProduct(
                                    canSizes, c.c.c.formulaBookColor.FormulaDatas, optionSelections, productLineName, 
                                    c.c.c.colorName, c.c.colorNumber, 
                                    c.color, database))
                         .Where(formulaDesignatorForColorAndProduct 
                                    => !(formulaDesignatorForColorAndProduct == null)));
           
            return formulaDesignatorsForColorAndProduct;
        }


        /// <summary>
        /// Loads and caches a database's items on first use. A GarroviaDbException from the open
        /// returns an empty list without caching, so a later call tries the open again. Any other
        /// exception propagates.
        /// </summary>
        private IEnumerable<FormulaBookItem> GetFormulaBookItems(IDatabase database, IFandeckDao fandeckDao)
        {
            if (!_formulaBookDatabaseToFormulaBookItems.ContainsKey(database))
            {
                try
                {
                    LoadFormulaBookItems(database, fandeckDao);
                }
                catch (GarroviaDbException)
                {
                    return new List<FormulaBookItem>();
                }
            }
            var formulaBookItems = _formulaBookDatabaseToFormulaBookItems[database];
            return formulaBookItems;
        }

        private IEnumerable<ICanSize> GetCanSizes(IDatabase database)
        {
            // Can sizes are cached per database as well. An open failure in LoadCanSizes is
            // swallowed and leaves no entry under this key, so no can sizes are returned.
            if (!_databasesToCanSizes.ContainsKey(database))
            {
                LoadCanSizes(database);
            }
            return _databasesToCanSizes.ContainsKey(database) ? _databasesToCanSizes[database] : new List<ICanSize>();
        }

        /// <summary>
        /// Opens the book, reads its can sizes and caches them. An open failure is swallowed,
        /// leaving no cache entry. The finally closes the book and clears the flag even when the
        /// open failed.
        /// </summary>
        private void LoadCanSizes(IDatabase database)
        {
            using (var formBook = new MRFormBook())
            {
                try
                {
                    TryOpenFormulaBook(database, formBook);
                    var canSizes = GetCanSizesForFormulaBook(formBook, database);
                    _databasesToCanSizes.Add(database, canSizes);
                }
                catch (GarroviaDbException)
                {}
                finally
                {
                    formBook.CloseFB();
                    WombatConstants.IsGarroviaBusy = false;
                }
            }
        }

        /// <summary>
        /// Reads color names and formula data, then closes the book before the slower per-color
        /// work. Each color's swatch is resolved through the linked fandecks. Each formula keeps
        /// only product line, quantity and misc flags. ToList forces the whole chain while the
        /// native vector is still alive. Open failures propagate to GetFormulaBookItems.
        /// </summary>
        private void LoadFormulaBookItems(IDatabase database, IFandeckDao fandeckDao)
        {
            using (var formBook = new MRFormBook())
            {
                try
                {
                    using (var vectFBName = new vectorfbname())
                    {
                        TryOpenFormulaBook(database, formBook);
                        formBook.GetColorsNames(vectFBName);
                        formBook.CloseFB();
                        WombatConstants.IsGarroviaBusy = false;
                        // Linked fandecks are looked up once per load and reused for every color's
                        // swatch.
                        var linkedFandecks = _linker.GetFandecksLinkedToFormulaBook(FandeckDatabaseList, database);
                        var formulaBookItems = vectFBName
                            .Select(formulaBookColor => 
                                new {formulaBookColor, colorName = formulaBookColor.getName() })
                            .Select(c => new { c, colorNumber = c.formulaBookColor.getNumber() })
                            .Select(c => new { c, colorSwatch = GetFormulaBookColor(database, 
                                                                                    c.c.colorName, c.colorNumber, 
                                                                                    fandeckDao, linkedFandecks) })
                            .Select(c => new { c, 
                                formulaDatas = 
                                    c.c.c.formulaBookColor.getFormulaData()
                                    .Select<formula_data_wrap, FormulaBookFormulaData>(
                                        formulaData => new FormulaBookFormulaData(
                                            formulaData.getProductLine(), 
                                            formulaData.iquantity, 
                                            formulaData.imisc_flags))
                                            .ToList() })
                            .Select(c => new FormulaBookItem(c.c.c.c.colorName,
                                                             c.c.c.colorNumber,
                                                             c.c.colorSwatch, 
                                                             c.formulaDatas))
                        .ToList();
                        _formulaBookDatabaseToFormulaBookItems.Add(database, formulaBookItems);
                    }
                }
                finally
                {
                    formBook.CloseFB();
                    WombatConstants.IsGarroviaBusy = false;
                }
            }
        }

        /// <summary>
        /// Returns the RGB of the first linked fandeck that maps this formula-book number and holds
        /// the mapped color. Fandecks are tried in the order given. Returns Color.Empty when there
        /// are no linked fandecks or none yields a color.
        /// </summary>
        private Color GetFormulaBookColor(IDatabase formulaBookDatabase, string name, string number, 
            IFandeckDao fandeckDao, IEnumerable<IDatabase> linkedFandecks)
        {
            string fandeckNumberFromFormulaBook;
            string linkedNumber;
            if ((linkedFandecks == null) || !(linkedFandecks.Any()))
            {
                return Color.Empty;
            }
            foreach (var linkedFandeck in linkedFandecks)
            {
                _linker.GetFandeckLinkToNumberForFormulaBookNumber(linkedFandeck, 
                    formulaBookDatabase, name, number, out fandeckNumberFromFormulaBook, out linkedNumber);
                // A null fandeck number means this fandeck has no link for the color, so the next
                // fandeck is tried.
                if (fandeckNumberFromFormulaBook != null)
                {
                    var fandeckColor = fandeckDao.GetColorItem(linkedFandeck, linkedNumber, fandeckNumberFromFormulaBook);
                    if (fandeckColor != null)
                    {
                        var fandeckRGB = fandeckColor.RGBColor;
                        return fandeckRGB;
                    }
                }
            }
            return Color.Empty;
        }

        /// <summary>
        /// Lists match only if they have the same length and equal strings at each position,
        /// compared ordinally and case-sensitively. Example: ["Interior","Flat"] vs
        /// ["Interior","flat"] is false.
        /// </summary>
        private static bool AreProductOptionsEqual(IList<string> options, IList<string> otherOptions)
        {
            if (options.Count != otherOptions.Count)
            {
                return false;
            }
            if (options.Where((t, i) => !t.Equals(otherOptions[i])).Any())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns a designator for the first formula whose options match optionSelections, or null
        /// when none matches. Its can is chosen by GetDefaultCanSizeIndex.
        /// </summary>
        private static FormulaDesignator CreateFormulaDesignatorForColorAndProduct(IEnumerable<ICanSize> canSizes,
                                                        IEnumerable<FormulaBookFormulaData> formulaDatas,
                                                        IList<string> optionSelections,
                                                        string productLineName,
                                                        string colorName, string colorNumber, Color color,
                                                        IDatabase paintLine)
        {
            foreach (var formulaData in formulaDatas)
            {
                var productOptions = FormulaBookProductLineParser.GetProductOptions(formulaData.ProductLine);
                if (!AreProductOptionsEqual(productOptions, optionSelections)) { continue; }
                var canVolume = canSizes.First(can => can.Number == GetDefaultCanSizeIndex(formulaData));
                return new FormulaDesignator(colorName, colorNumber, color, paintLine,
                                             productLineName, canVolume,
                                             EDatabaseType.FormulaBook, paintLine,
                                             productLineName, new List<IBase>(), paintLine.Name);
            }
            return null;
        }

        /// <summary>
        /// The stored quantity is kept if the validator allows it with these flags. Otherwise the
        /// lowest can enabled in the misc-flag bitmask is used.
        /// </summary>
        private static int GetDefaultCanSizeIndex(FormulaBookFormulaData formulaData)
        {
            var canSize = formulaData.Quantity;
            var index = FormulaBookCanSizeValidator.IsCanSizeAllowed(canSize, formulaData.MiscFlags) ? canSize : GetSmallestSupportedCanSizeIndex(formulaData.MiscFlags);
            return index;
        }

        /// <summary>
        /// Returns the position of the lowest set bit, or 0 when miscFlags is 0. Trace for 12
        /// (binary 1100): bit 0 clear, index 1, value 6; bit clear, index 2, value 3; bit set, so
        /// the result is 2.
        /// </summary>
        private static int GetSmallestSupportedCanSizeIndex(int miscFlags)
        {
            var smallestIndex = 0;
            while (miscFlags != 0)
            {
                if ((miscFlags & 1) == 1) { break; }
                smallestIndex++;
                miscFlags /= 2;
            }
            return smallestIndex;
        }

        /// <summary>
        /// Builds one designator per formula, with no option filter. The product line name comes
        /// from productNames for the parsed options, and the can from GetDefaultCanSizeIndex.
        /// </summary>
        private static IEnumerable<FormulaDesignator> CreateFormulaDesignatorsForColorAndAllProducts(IEnumerable<ICanSize> canSizes,
                                                        IEnumerable<FormulaBookFormulaData> formulaDatas,
                                                        IProductNames productNames,
                                                        string colorName, string colorNumber, Color color,
                                                        IDatabase paintLine)
        {
            var formulaDesignatorsForColorAndAllProducts = new List<FormulaDesignator>();
            foreach (var formulaData in formulaDatas)
            {
                var productOptions = FormulaBookProductLineParser.GetProductOptions(formulaData.ProductLine);
                var canVolume = canSizes.First(can => can.Number == GetDefaultCanSizeIndex(formulaData));
                var productLineName = productNames.GetProductNameFor(productOptions);
                formulaDesignatorsForColorAndAllProducts.Add(new FormulaDesignator(colorName, colorNumber, color, paintLine,
                                            productLineName, canVolume, EDatabaseType.FormulaBook,
                                            paintLine, productLineName, new List<IBase>(), paintLine.Name));
            }
            return formulaDesignatorsForColorAndAllProducts;
        }

        #region impl of FormulaBook FR

        /// <summary>
        /// Returns all formulas of one color, optionally with their can-size conversions. The open
        /// throws GarroviaDbException on failure. If the book returns a different color than
        /// requested (names and numbers compared case-insensitively), the list comes back empty.
        /// </summary>
        public IList<Formula> GetFormulasForFormulaBookColorAndNumber(IDatabase database, string colorName, string 
            colorNumber, bool addConvertedFormulas = true)
        {
            var delimiters = GetDelimiters(database);
            var formulas = new List<Formula>();
            using (var formBook = new MRFormBook())
            {
                TryOpenFormulaBook(database, formBook);
                NameDat nameDat;
                // Reuses the NameDat cached for this path, so repeated calls do not rebuild it.
                if (_nameDats.ContainsKey(database.Path))
                {
                    nameDat = _nameDats[database.Path];
                }
                else
                {
                    nameDat = new NameDat(database.Path);
                    _nameDats[database.Path] = nameDat;
                }
                var colorantNames = LoadFormulaBookColorants(formBook);
                var canSizes = GetCanSizesForFormulaBook(formBook, database);
                var availableDisplayPigments = LoadFormulaDisplayFile(database.Path);
                var pigmentsElement = GetFormulaDisplayAvailablePigmentsElement(availableDisplayPigments);
                // All lookup data is loaded while the book is still open, because GetColorsName
                // below is the last native call before the book closes.
                var amountConverter = new FormulaAmountConverter(canSizes, nameDat, FormulaRounding);
                try
                {
                    using (var formulaBookColor = new formbook_color_wrap())
                    {
                        formBook.GetColorsName(formulaBookColor, colorName, colorNumber);
                        formBook.CloseFB();
                        WombatConstants.IsGarroviaBusy = false;
                        var nameBackFromFormulaBook = formulaBookColor.getName();
                        var numberBackFromFormulaBook = formulaBookColor.getNumber();
                        if (nameBackFromFormulaBook.ToLower().Equals(colorName.ToLower()) 
                            && numberBackFromFormulaBook.ToLower().Equals(colorNumber.ToLower()))
                        {
                            formulas.AddRange(LoadFormulasForColor(canSizes, formulaBookColor, colorantNames, 
                                pigmentsElement, amountConverter, delimiters, addConvertedFormulas));
                        }
                    }
                }
                finally
                {
                    formBook.CloseFB();
                    WombatConstants.IsGarroviaBusy = false;
                }
            }
            return formulas;
        }

        /// <summary>
        /// Returns one formula for the color, options and can size. It is converted to the
        /// requested can when stored in another. Returns null when the book returns a different
        /// color or no product line matches the options. Unlike the list variant, it builds a fresh
        /// NameDat on each call.
        /// </summary>
        public Formula GetFormulaBookFormulaFor(IDatabase database, string colorName, string colorNumber, 
                                                 IList<string> optionSelections, string canSize )
        {
            var delimiters = GetDelimiters(database);
            using (var formBook = new MRFormBook())
            {
                TryOpenFormulaBook(database, formBook);
                var nameDat = new NameDat(database.Path);
                var colorantNames = LoadFormulaBookColorants(formBook);
                var canSizes = GetCanSizesForFormulaBook(formBook, database);
                var availableDisplayPigments = LoadFormulaDisplayFile(database.Path);
                var pigmentsElement = GetFormulaDisplayAvailablePigmentsElement(availableDisplayPigments);
                var amountConverter = new FormulaAmountConverter(canSizes, nameDat, FormulaRounding); 
                try
                {
                    using (var formulaBookColor = new formbook_color_wrap())
                    {
                        formBook.GetColorsName(formulaBookColor, colorName, colorNumber);
                        formBook.CloseFB();
                        WombatConstants.IsGarroviaBusy = false;
                        var nameBackFromFormulaBook = formulaBookColor.getName();
                        var numberBackFromFormulaBook = formulaBookColor.getNumber();
                        if (nameBackFromFormulaBook.ToLower().Equals(colorName.ToLower()) &&
                            numberBackFromFormulaBook.ToLower().Equals(colorNumber.ToLower()))
                        {
                            return LoadFormula(canSizes, formulaBookColor, colorantNames, pigmentsElement,
                                amountConverter, optionSelections, canSize, delimiters);
                        }
                    }
                }
                finally
                {
                    formBook.CloseFB();
                    WombatConstants.IsGarroviaBusy = false;
                }
            }
            return null;
        }

        /// <summary>
        /// Raises the busy flag and opens the book. Any nonzero return code clears the flag and
        /// throws with that code. On success the flag stays raised, and the caller must close the
        /// book and clear it.
        /// </summary>
        private static void TryOpenFormulaBook(IDatabase database, MRFormBook fb)
        {
            WombatConstants.IsGarroviaBusy = true;
            int openRC = fb.OpenDataBase(database.Path);
            if (openRC != 0)
            {
                WombatConstants.IsGarroviaBusy = false;
                throw new GarroviaDbException("Could not open " + database.Name, openRC );
            }
        }

        /// <summary>
        /// Scans the color's formulas and uses only the first whose options equal optionSelections.
        /// The result carries the last product line from the parser. It is returned as is when its
        /// can name equals requiredCanSize (ordinal comparison), and otherwise passed to
        /// amountConverter.Convert for that can.
        /// </summary>
        private static Formula LoadFormula(IEnumerable<ICanSize> availableCanSizes, formbook_color_wrap formulaBookColor,
                                           IList<string> colorants, XElement availableDisplayPigments,
                                           FormulaAmountConverter amountConverter, IList<string> optionSelections,
                                           string requiredCanSize, IDelimiters delimiters)
        {
            var formulaData = formulaBookColor.getFormulaData();
            foreach (var formulaData1 in formulaData)
            {
                var productLine = formulaData1.getProductLine();
                var productOptions = FormulaBookProductLineParser.GetProductOptions(productLine);
                var productLineForPigments = FormulaBookProductLineParser.GetLastProductLine(productLine);
                var otherProductOptions = FormulaBookProductLineParser.GetProductOptions(productLine);
                if (AreProductOptionsEqual(otherProductOptions, optionSelections))
                {
                    var costs = new float[3];
                    var ishot1 = new short[MaxColorantsInFormula];
                    var ishot2 = new short[MaxColorantsInFormula];
                    var ihalf_shot_flag = new short[MaxColorantsInFormula];
                    var iquarter_shot_flag = new short[MaxColorantsInFormula];
                    var pigmentIds = new string[MaxColorantsInFormula];
                    var colorantsList = new string[MaxColorantsInFormula];
                    for (var j = 0; j < MaxColorantsInFormula; j++)
                    {
                        ishot1[j] = PriviDor.shortArray_getitem(formulaData1.ishot1, j);
                        ishot2[j] = PriviDor.shortArray_getitem(formulaData1.ishot2, j);
                        ihalf_shot_flag[j] = PriviDor.shortArray_getitem(formulaData1.ihalf_shot_flag, j);
                        iquarter_shot_flag[j] = PriviDor.shortArray_getitem(formulaData1.iquarter_shot_flag, j);
                        var colorantId = PriviDor.shortArray_getitem(formulaData1.icolorant, j);
                        if (colorantId >= 0)
                        {
                            var colorantName = colorants[colorantId];
                            pigmentIds[j] = colorantName;
                            colorantsList[j] = GetRGBColorForPigment(availableDisplayPigments, colorantName);
                        }
                    }
                    var quantity = formulaData1.iquantity;
                    var misc_flags = formulaData1.imisc_flags;
                    var iMessageID = formulaData1.imessageID;
                    for (var j = 0; j < costs.Length; j++)
                    {
                        costs[j] = PriviDor.floatArray_getitem(formulaData1.fcost, j);
                    }
                    var canSize = availableCanSizes.First(can => (can.Number == quantity));
                    var pigmentQuantityList = ConvertToPigmentQuantityList(pigmentIds,
                                                                           colorantsList,
                                                                           ishot1,
                                                                           ishot2,
                                                                           ihalf_shot_flag,
                                                                           iquarter_shot_flag,
                                                                           delimiters);
                    var formulaToReturn = new Formula(productLineForPigments, costs, misc_flags, pigmentQuantityList,
                                                      canSize, formulaData1.getBase(), amountConverter.NameDat, iMessageID,
                                                      productOptions);

                    if (canSize.Name.Equals(requiredCanSize))
                    {
                        return formulaToReturn;
                    }
                    else
                    {
                        return amountConverter.Convert(formulaToReturn, requiredCanSize);
                    }
                }
            }
                            
            // there was no product line matching the requested option selections
            return null; // no match found
        }

        /// <summary>
        /// Builds every formula of the color. The stored formula is added only when its can is
        /// allowed by its misc flags. When addConvertedFormulas is set, the converter's variants
        /// are added whether or not the stored can was allowed. Example: a disallowed can with
        /// addConvertedFormulas false adds nothing.
        /// </summary>
        private static IEnumerable<Formula> LoadFormulasForColor(IEnumerable<ICanSize> canSizes, formbook_color_wrap formulaBookColor, 
            IList<string> colorants, XElement availableDisplayPigments, FormulaAmountConverter amountConverter,
            IDelimiters delimiters, bool addConvertedFormulas)
        {
            var formulas = new List<Formula>();
            var formulaData = formulaBookColor.getFormulaData();
            foreach (var formulaData1 in formulaData)
            {
                var productLine = formulaData1.getProductLine();
                var costs = new float[3];
                var ishot1 = new short[MaxColorantsInFormula];
                var ishot2 = new short[MaxColorantsInFormula];
                var ihalf_shot_flag = new short[MaxColorantsInFormula];
                var iquarter_shot_flag = new short[MaxColorantsInFormula];
                var pigmentIds = new string[MaxColorantsInFormula];
                var colorantsList = new string[MaxColorantsInFormula];
                for (var j = 0; j < MaxColorantsInFormula; j++)
                {
                    ishot1[j] = PriviDor.shortArray_getitem(formulaData1.ishot1, j);
                    ishot2[j] = PriviDor.shortArray_getitem(formulaData1.ishot2, j);
                    ihalf_shot_flag[j] = PriviDor.shortArray_getitem(formulaData1.ihalf_shot_flag, j);
                    iquarter_shot_flag[j] = PriviDor.shortArray_getitem(formulaData1.iquarter_shot_flag, j);
                    var colorantId = PriviDor.shortArray_getitem(formulaData1.icolorant, j);
                    if (colorantId >= 0)
                    {
                        var colorantName = colorants[colorantId];
                        pigmentIds[j] = colorantName;
                        colorantsList[j] = GetRGBColorForPigment(availableDisplayPigments, colorantName);
                    }
                }
                var quantity = formulaData1.iquantity;
                var misc_flags = formulaData1.imisc_flags;
                var iMessageID = formulaData1.imessageID;
                for (var j = 0; j < costs.Length; j++)
                {
                    costs[j] = PriviDor.floatArray_getitem(formulaData1.fcost, j);
                }
                var canSize = canSizes.First(can => (can.Number == quantity));
                var pigmentQuantityList = ConvertToPigmentQuantityList(pigmentIds,
                                                                       colorantsList,
                                                                       ishot1,
                                                                       ishot2,
                                                                       ihalf_shot_flag,
                                                                       iquarter_shot_flag, delimiters);
                var productOptions = FormulaBookProductLineParser.GetProductOptions(productLine);
                var formula = new Formula(productLine, costs, misc_flags, pigmentQuantityList,
                                          canSize, formulaData1.getBase(), 
                                          amountConverter.NameDat, iMessageID,
                                          productOptions);
                if (FormulaBookCanSizeValidator.IsCanSizeAllowed(quantity, misc_flags))
                {
                    formulas.Add(formula);
                }
                if (!addConvertedFormulas)
                {
                    continue;
                }
                formulas.AddRange(amountConverter.Convert(formula));
            }
            return formulas;
        }

        /// <summary>
        /// Turns the seven slot arrays into pigment quantities, skipping slots with no colorant
        /// name and keeping slot order. Each array is indexed by the same i, so all must be as long
        /// as colorantNames. The volume is computed from the four part amounts with the given
        /// delimiters.
        /// </summary>
        private static IList<IPigmentQuantity> ConvertToPigmentQuantityList(string[] colorantNames,
                                                                            IList<string> colorantRGBValues,
                                                                            IList<short> majorShots,
                                                                            IList<short> minorShots,
                                                                            IList<short> subMinorShots,
                                                                            short[] subSubMinorShots, 
                                                                            IDelimiters delimiters)
        {
            var pigmentQuantityList = new List<IPigmentQuantity>();
            for (var i = 0; i < colorantNames.Length; i++)
            {
                if (string.IsNullOrEmpty(colorantNames[i])) { continue; }
                // IsColorSquareVisible is true only when FormulaDisplay.xml supplied an RGB string
                // for this colorant, and ARGB holds that string or null.
                var pigmentQuantity = new PigmentQuantity
                {
                    Delimiters = delimiters, 
                    PigmentName = colorantNames[i] ?? "",
                    IsColorSquareVisible = (colorantRGBValues[i] != null),
                    MajorAmount = majorShots[i],
                    MinorAmount = minorShots[i],
                    SubMinorAmount = subMinorShots[i],
                    SubSubMinorAmount = subSubMinorShots[i],
                    ARGB = colorantRGBValues[i]
                };
                pigmentQuantity.Amount = pigmentQuantity.CalculateVolumeFromParts();
                pigmentQuantityList.Add(pigmentQuantity);
            }
            return pigmentQuantityList;
        }

        /// <summary>
        /// Returns the AvailablePigments element under the root. Returns null when there is no
        /// document, no root or no such element, and the lookups then yield no pigment colors.
        /// </summary>
        private static XElement GetFormulaDisplayAvailablePigmentsElement(XDocument formulaDisplayDoc)
        {
            if (formulaDisplayDoc != null)
            {
                var rootElement = formulaDisplayDoc.Root;
                if (rootElement != null)
                {
                    return rootElement.Element("AvailablePigments");
                }
            }
            return null;
        }

        /// <summary>
        /// Finds Pigment elements whose ID attribute equals the colorant name and returns the text
        /// of the first one's RGB child. Returns null if there is no match, no RGB child or no
        /// element to search.
        /// </summary>
        private static string GetRGBColorForPigment(XContainer availablePigments, string colorantId)
        {
            if (availablePigments != null)
            {
                var pigments = availablePigments.Elements("Pigment").Where(c => (string) c.Attribute("ID") == colorantId);
                if (pigments.FirstOrDefault() != null)
                {
                    var pigment = pigments.FirstOrDefault();
                    if (pigment != null)
                    {
                        var rgb = pigment.Element("RGB");
                        if (rgb != null)
                        {
                            return rgb.Value;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Copies the native name vector into a managed array, so the colorant ids in formula data
        /// can index it directly. The native vector is disposed in finally.
        /// </summary>
        private static string[] LoadFormulaBookColorants(MRFormBook fb)
        {
            var colorsNames = new vectorstr();
            try
            {
                fb.GetColorantNames(colorsNames);
                var colorants = new string[colorsNames.Count];
                for (var i = 0; i < colorants.Length; i++)
                {
                    colorants[i] = colorsNames[i];
                }
                return colorants;
            }
            finally
            {
                colorsNames.Dispose();
            }

        }

        /// <summary>
        /// Reads FormulaDisplay.xml from the database folder. A missing file is logged and gives
        /// null, so pigments get no display color. A malformed file makes XDocument.Parse throw.
        /// </summary>
        private static XDocument LoadFormulaDisplayFile(string databasePath)
        {
            var formulaDisplayPath = Path.Combine(databasePath, "FormulaDisplay.xml");
            if (File.Exists(formulaDisplayPath))
            {
                return XDocument.Parse(File.ReadAllText(formulaDisplayPath));
            }
            Log.Error("FormulaDisplay.xml wasn't found at " + databasePath);
            return null;
        }

        /// <summary>
        /// Uses the can list from FormulaBookCanSizes when it has entries. Otherwise reads the
        /// book's cans, numbering each by its position in the native vector. The lazy Where runs
        /// during the foreach, so a can equal to one already added is skipped and later cans keep
        /// their original positions. If nothing is found, the configured default cans are used.
        /// </summary>
        private static IList<ICanSize> GetCanSizesForFormulaBook(MRFormBook formBook, IDatabase database)
        {
            var canSizeList = FormulaBookCanSizes.GetCansizesForDatabase(database);
            
            if (canSizeList.Count > 0)
            {
                return canSizeList;
            }
            var catalogureIndex = 0;
            using (var canSizeVec = new vectorformulabookcans())
            {
                formBook.GetCans(canSizeVec);
                var index = catalogureIndex;
                var canList = canSizeVec
                    .Select((vCan, i) => new CanSize(vCan.getName(), vCan.getShortName(), vCan.getVolume(), index + i))
                    .Where(canSize => (!canSizeList.Contains(canSize)));
                foreach (var can in canList)
                {
                    canSizeList.Add(can);
                    catalogureIndex++;
                }
            }
            if (canSizeList.Count == 0)
            {
                AddDefaultCans(formBook, canSizeList);
            }
            return canSizeList;
        }

        /// <summary>
        /// Replaces the collection's contents with the known can names from the book configuration.
        /// Each exactly matching name gets a fixed volume and number, regardless of its
        /// configuration index: QUART 32/0, GALLON 128/1, 5 GALLON 640/2, PINT 16/3, HALF PINT 8/4.
        /// Other names are ignored.
        /// </summary>
        private static void AddDefaultCans(MRFormBook formBook, ICollection<ICanSize> canSizes)
        {
            if (formBook == null)
            {
                throw new ArgumentNullException("formBook");
            }
            if (canSizes == null)
            {
                throw new ArgumentNullException("canSizes");
            }
            canSizes.Clear();
            for (var i = 0; i < MaxCanSize; i++)
            {
                var name = formBook.GetFormulaBookConfig().getCanName(i);
                string shortName = name;
                if (string.IsNullOrEmpty(name)) { continue; }
                ICanSize can = null;
                if (name.Equals("QUART"))
                {
                    can = new CanSize(name, shortName, 32, 0);
                }
                else if (name.Equals("GALLON"))
                {
                    can = new CanSize(name, shortName, 128, 1);
                }
                else if (name.Equals("5 GALLON"))
                {
                    can = new CanSize(name, shortName, 640, 2);
                }
                else if (name.Equals("PINT"))
                {
                    can = new CanSize(name, shortName, 16, 3);
                }
                else if (name.Equals("HALF PINT"))
                {
                    can = new CanSize(name, shortName, 8, 4);
                }
                if (can != null && !canSizes.Contains(can))
                {
                    canSizes.Add(can);
                }
            }
        }

        /// <summary>
        /// Opens the book, reads its can sizes through the private overload and closes it. The
        /// open's return code is not checked here.
        /// </summary>
        public IEnumerable<ICanSize> GetCanSizesForFormulaBook(IDatabase database)
        {
            if (database == null)
            {
                throw new ArgumentNullException("database");
            }
            IList<ICanSize> canSizes;
            using (var fb = new MRFormBook())
            {
                WombatConstants.IsGarroviaBusy = true;
                fb.OpenDataBase(database.Path);
                canSizes = GetCanSizesForFormulaBook(fb, database);
                fb.CloseFB();
                WombatConstants.IsGarroviaBusy = false;
            }
            return canSizes;
        }

        /// <summary>
        /// Lists the book's distinct menu-option triples. Empty strings become null before the
        /// FormulaBookMenuSelections is built, so Contains compares them with empty values already
        /// normalised. Only a positive open code is treated as failure here, whereas
        /// TryOpenFormulaBook rejects any nonzero code.
        /// </summary>
        public IList<FormulaBookMenuSelections> GetMenuSelectionsForDatabase(IDatabase database)
        {
            var menuSelections = new List<FormulaBookMenuSelections>();
            using (var formBook = new MRFormBook())
            {
                WombatConstants.IsGarroviaBusy = true;
                var openRC = formBook.OpenDataBase(database.Path);
                if (openRC > 0)
                {
                    WombatConstants.IsGarroviaBusy = false;
                    throw new GarroviaDbException("Error opening " + database.Path, openRC);
                }
                try
                {
                    using (var productLines = new vectorformulabookproductline())
                    {
                        formBook.GetProductLines(productLines);
                        foreach (var productLine in productLines)
                        {
                            string productLineStr = null;
                            string option2 = null;
                            string option3 = null;
                            if (!string.IsNullOrEmpty(productLine.getProductLine()))
                            {
                                productLineStr = productLine.getProductLine();
                            }
                            if (!string.IsNullOrEmpty(productLine.getOption2()))
                            {
                                option2 = productLine.getOption2();
                            }
                            if (!string.IsNullOrEmpty(productLine.getOption3()))
                            {
                                option3 = productLine.getOption3();
                            }
                            var selection = new FormulaBookMenuSelections(productLineStr, option2, option3);
                            if (!menuSelections.Contains(selection))
                            {
                                menuSelections.Add(selection);
                            }
                        }
                    }
                }
                finally
                {
                    formBook.CloseFB();
                    WombatConstants.IsGarroviaBusy = false;
                }
            }
            return menuSelections;
        }

        #endregion

        #endregion

        #region Logging

        /// <summary>
        /// Logger for this class; LoadFormulaDisplayFile reports a missing display file through it.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(GarroviaDao));

        #endregion

        #endregion
    }
}
