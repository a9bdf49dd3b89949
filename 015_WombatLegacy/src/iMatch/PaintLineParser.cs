/*
 * Turns a paint line described by a CXF3 file and its embedded IFS files into cans, colorants and
 * converter records, and separately reads fandeck colors from a CXF3 file.
 * ParseColoriMatchPaintLine or ParseColoriMatchColorants must run first. Each parses the CXF3
 * source and its IFS files, copies RGB values from CXF colorants onto IFS colorants, and keeps the
 * results in instance fields. GetConverterData then builds base and formula records from that
 * stored state, and DefaultUnitOfMeasurement reads the stored IFS files. Discard counters are
 * shared through fields and ref parameters with the parser and validator, so an instance carries
 * state from one call to the next.
 */
namespace WombatLegacy.iMatch
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using ColorLibWrapper.ColorSpace;
    using Cxf3;
    using Crf;
    using log4net;
    using Properties;
    using SoldaTix;
    using SoldaTix.CanSizes;
    using SoldaTix.Fandeck;
    using SoldaTix.Formulation;
    using SoldaTix.MVVM;
    using SoldaTix.Paint;
    using SoldaTix.Utility;

    /// <summary>
    /// Holds the last parsed paint line, its IFS files and discard counts between calls, so one
    /// instance serves one conversion at a time.
    /// </summary>
    public class PaintLineParser
    {
        private readonly Cxf3Parser _cxf3Parser;
        private readonly IIFSParser _ifsParser;
        /// <summary>
        /// Set by both ParseColoriMatch methods. GetConverterData checks it is non-null before
        /// building records from its color items and IFS files.
        /// </summary>
        private Cxf3PaintLine _cxf3PaintLine;
        /// <summary>
        /// The first entry alone supplies the resin unit, the delimiters and the fractional
        /// denominator for the whole conversion.
        /// </summary>
        private List<IIFSFile> _ifsFiles;
        /// <summary>
        /// Used only as a divisor to turn metric can volumes into ounces.
        /// </summary>
        private const double MillilitersInOunce = 29.5735296875;
        /// <summary>
        /// Reset to zero only by ParseColoriMatchPaintLine. The CXF3 parser, the validator and
        /// duplicate-recipe removal add to it by ref, and GetConverterData reports it.
        /// </summary>
        private int _totalRecordsDiscarded;
        /// <summary>
        /// Reset with _totalRecordsDiscarded and incremented only by paint-line validation.
        /// ParseColoriMatchColorants leaves both counters as they were.
        /// </summary>
        private int _totalBasesDiscarded;

        /// <summary>
        /// Chains to the injecting constructor with concrete CXF3 and IFS parsers.
        /// </summary>
        public PaintLineParser()
            : this(new Cxf3Parser(), new IFSParser())
        {
        }

        /// <summary>
        /// Stores the parsers without null checks, so a null parser fails only when a parse method
        /// first uses it.
        /// </summary>
        public PaintLineParser(Cxf3Parser cxf3Parser, IIFSParser ifsParser)
        {
            _cxf3Parser = cxf3Parser;
            _ifsParser = ifsParser;
        }

        public UnitOfMeasurement DefaultUnitOfMeasurement
        {
            get
            {
                // Before any parse, or after every IFS file was rejected, there is nothing to read
                // the unit from.
                if (_ifsFiles == null || _ifsFiles.Count < 1)
                {
                    throw new ApplicationException("Conversion failed because there are no valid IFS files.  See log file for more details");

                }

                // Only the first IFS file is consulted; the resin units of the other files are not
                // compared.
                EResinUnit resinUnit = _ifsFiles.First().ResinUnit;

                switch (resinUnit)
                {
                        case EResinUnit.Metric:
                        return new UnitOfMeasurement(EUnitOfMeasurement.Metric);
                        case EResinUnit.Oz:
                        return new UnitOfMeasurement(EUnitOfMeasurement.AmericanOunces);

                    // Any resin unit other than Metric or Oz is rejected rather than mapped to a
                    // default.
                    default:
                        throw new ApplicationException(string.Format("The IFS ResinUnit {0} is not supported by this software", resinUnit));
                }
            }
        }

        /// <summary>
        /// This method will take a cxf3 file with fan deck data and return a deserialized list of fandeckcolors.
        /// </summary>
        /// <param name="cxf3FileName">Cxf3 source file with fan deck data</param>
        /// <param name="importSamples">whether samples should be imported or not</param>
        /// <param name="geometry">Fandeck geometry</param>
        /// <param name="fandeckColors">out list of fandeck colors to be populated by methodn</param>
        /// <param name="conversionLogger">logger of results/warnings/errors</param>
        /// <return>number of colors found</return>
        public int ParseCxfFandeckColors(string cxf3FileName, bool importSamples, EGeometry geometry, out IList<FandeckColor> fandeckColors, IConversionLogger conversionLogger, ref int discardedColors)
        {
            // The parser fills colorItems through the out parameter and returns the specifications
            // keyed by the name each color item refers to.
            List<Cxf3ColorItem> colorItems;
            IDictionary<string, Cxf3ColorSpecification> colorSpecs = _cxf3Parser.GetFandeckColorsForSource(cxf3FileName, out colorItems);
            GetFandeckColorsFromCxf3ColorAndSpecification(colorItems, colorSpecs, geometry, out fandeckColors, conversionLogger, ref discardedColors);

            // The count is taken after discards. discardedColors is added to, never reset, so the
            // caller's starting value is kept.
            return fandeckColors.Count;
        }

        /// <summary>
        /// Deserializes the model objects contained in the cxf3 for the Fandeck workflow.
        /// </summary>
        /// <param name="colorList"></param>
        /// <param name="colorSpecs"></param>
        /// <param name="geometry"></param>
        /// <param name="fandeckColors"></param>
        /// <param name="conversionLogger"></param>
        private static void GetFandeckColorsFromCxf3ColorAndSpecification(IEnumerable<Cxf3ColorItem> colorList, IDictionary<string, Cxf3ColorSpecification> colorSpecs, EGeometry geometry, out IList<FandeckColor> fandeckColors, IConversionLogger conversionLogger, ref int discardedColors)
        {
            // One missing specification aborts the whole file. Colors rejected by
            // BuildFandeckColor are skipped without being counted; only geometry mismatches raise
            // discardedColors.
            fandeckColors = new List<FandeckColor>();
            foreach (Cxf3ColorItem color in colorList)
            {
                if (!colorSpecs.ContainsKey(color.ColorSpecification))
                {
                    throw new Cxf3ParseException(String.Format("Error: Color {0} does not have a related color specification in cxf file", color.ColorName));
                }

                Cxf3ColorSpecification colorSpecification = colorSpecs[color.ColorSpecification];

                var fcolor = BuildFandeckColor(color, colorSpecification, conversionLogger);

                if (fcolor != null)
                {
                    if (fcolor.NativeGeometry != geometry)
                    {
                        conversionLogger.LogWarning(String.Format("Color standard [{1}] for color [{0}] does not use a supported geometry. Discarding color", color.ColorName,
                            color.ColorSpecification));
                        discardedColors++;
                        continue;
                    }

                    fandeckColors.Add(fcolor);
                    
                }
            }
        }

        /// <summary>
        /// Returns null, after logging a warning, when the color has no reflectance or its first
        /// reflectance has fewer than 31 values. Otherwise it builds a color from that first
        /// reflectance only and passes the same 16-point array for all three plot arguments.
        /// </summary>
        private static FandeckColor BuildFandeckColor(Cxf3ColorItem color, Cxf3ColorSpecification spec, IConversionLogger conversionLogger)
        {
         var reflArray = BuildReflectancesList(color, spec);
         if (!reflArray.Any())
         {
             conversionLogger.LogWarning(String.Format("No reflectance data for color {0} found. Discarding record", color.ColorName));
             return null;
         }

         // Only the first reflectance's point count is checked. Extra reflectance sets are
         // ignored.
         if (reflArray.First().ReflectanceValues.Count < 31)
         {
             conversionLogger.LogWarning(String.Format("Reflectance data for color {0} is not at least 31 point and is therefore not supported. Discarding record", color.ColorName));
             return null;
         }

         var firstRefl = reflArray.First();
         float[] plotArray = Get16PtReflectancesFromReflectance(firstRefl);

         return new FandeckColor(color.ColorName, color.ColorNumber, 0, spec.Geometry, plotArray, plotArray, plotArray, null, null, Color.White, color.ColorCollection)
         {
             BarCode = color.ColorBarCode,
             InstrumentName = spec.InstrumentModel,
             Reflectance = firstRefl,
         };
        }

        /// <summary>
        /// Samples the values at 400, 420, … 700 nm: i = 15 gives 400 + 300 = 700. First throws if
        /// any of these wavelengths is absent, so 31 points from 400 nm in 10 nm steps cover all
        /// sixteen.
        /// </summary>
        private static float[] Get16PtReflectancesFromReflectance(Reflectance reflectance)
        {
            var plotArray = new float[16];

            for (int i = 0; i < plotArray.Length; i++)
                plotArray[i] = reflectance.ReflectanceValues.First(rv => rv.Wavelength == 400 + i*20).Value;

            return plotArray;
        }

        /// <summary>
        /// Counters are reset here, so the totals later reported by GetConverterData cover this
        /// file only.
        /// </summary>
        public CansAndColorants ParseColoriMatchPaintLine(string cxfFilePath, EGeometry geometry, IConversionLogger conversionLogger)
        {
            _totalRecordsDiscarded = 0;
            _totalBasesDiscarded = 0;

            // The CXF3 parser may already count discarded records through the ref counter.
            _cxf3PaintLine = _cxf3Parser.ParseCxf3PaintLine(cxfFilePath, conversionLogger, ref _totalRecordsDiscarded);
            _ifsFiles = _ifsParser.ParseIFSFiles(_cxf3PaintLine.IFSFiles);

            var cxfColorants = new List<Cxf3Colorant>();
            // Gathers every colorant of every recipe, bases and tints alike. Repeated names are
            // allowed because the RGB lookup takes the first match.
            foreach (var colorItem in _cxf3PaintLine.Cxf3ColorItems)
            {
                foreach (var recipe in colorItem.Cxf3Recipes)
                    cxfColorants.AddRange(recipe.Colorants);
            }

            // Runs before validation and before BuildColorantList, so the colorants returned below
            // already carry their RGB strings.
            PopulateIFSColorantsWithCxfRGBValues(cxfColorants, _ifsFiles);

            var paintLineValidation = new PaintLineValidation(_cxf3PaintLine, _ifsFiles, geometry, conversionLogger);
            // Validation may raise both counters. A false result means no record is usable, which
            // is logged and then thrown as an error.
            if (!paintLineValidation.ValidatePaintLine(ref _totalRecordsDiscarded,ref _totalBasesDiscarded))
            {
                conversionLogger.LogError(string.Format("There are no valid color records to convert for cxf file [{0}] with selected geometry [{1}]", 
                    cxfFilePath, geometry));
                throw new Cxf3ParseException(Strings.NoValidColorRecords);
            }

            // Cans are limited to those enabled in IFS files that hold some recipe's base, while
            // colorants come from every IFS file.
            var colorants = BuildColorantList(_ifsFiles);
            var cans = BuildCanList(_cxf3PaintLine.Cxf3ColorItems, _ifsFiles);

            return new CansAndColorants(cans, colorants);

        }

        /// <summary>
        /// Reads colorants only, with no color records. An empty paint line is created to hold the
        /// IFS files so that GetConverterData's guard passes. The discard counters are not reset
        /// here.
        /// </summary>
        public CansAndColorants ParseColoriMatchColorants(string cxf3FilePath, IConversionLogger conversionLogger)
        {
           
            _cxf3PaintLine = new Cxf3PaintLine();

            var cxfColorants = _cxf3Parser.GetCxf3colorants(cxf3FilePath);

            // The slicer splits the CXF3 file so that its IFS parts can be read separately from
            // the colorant data.
            var slicer = new CxfSlicerDicer(cxf3FilePath);

            var files = _cxf3Parser.GetIFSContents(slicer.IFSParts);
            _cxf3PaintLine.AddIFSFiles(files);

            _ifsFiles = _ifsParser.ParseIFSFiles(files);

            // Only the product-name checks run on this path, not the full paint-line validation
            // used by ParseColoriMatchPaintLine.
            var paintLineValidation = new PaintLineValidation(_ifsFiles, conversionLogger);
            paintLineValidation.DiscardIFSFilesWithLongProductNames();
            paintLineValidation.DiscardIFSFilesWithEmptyProductNames();

            PopulateIFSColorantsWithCxfRGBValues(cxfColorants, _ifsFiles);

            var colorants = BuildColorantList(_ifsFiles);
            // Takes the union of enabled can names across all IFS files; Distinct removes repeats
            // by string equality.
            var cans = _ifsFiles.SelectMany(file => file.GetEnabledCanSizes()).Distinct().ToList();

            return new CansAndColorants(cans, colorants);
        }


        /// <summary>
        /// Matches by exact, case-sensitive name, taking the first CXF colorant found. A CXF RGB of
        /// "1A2B3C" becomes "#1A2B3C", and an unmatched IFS colorant gets "#FFFFFF".
        /// </summary>
        private static void PopulateIFSColorantsWithCxfRGBValues(List<Cxf3Colorant> cxfColorants, IEnumerable<IIFSFile> ifsFiles)
        {
            foreach (var file in ifsFiles)
            {
                foreach (var ifsColorant in file.GetColorants())
                {
                    
                    var ifsColorantName = ifsColorant.Name;
                    var cxfColorant = cxfColorants.FirstOrDefault(color => color.Name == ifsColorantName);
                    if (cxfColorant != null)
                        ifsColorant.RGB = String.Concat("#",cxfColorant.RGB);
                    else
                        ifsColorant.RGB = "#FFFFFF";
                }
            }
        }

        /// <summary>
        /// Needs a prior parse call. Both discard outputs are read from the fields only after the
        /// records are built, so duplicate recipes removed during building are included.
        /// conversionLogger receives info and duplicate messages, while logger receives
        /// base-sorting warnings.
        /// </summary>
        public IMatchriteDatabaseConverterData GetConverterData(List<IFSColorant> colorants, List<CanNameVolume> canSizes,
            bool isMetric, bool isGeometrySphere, IConversionLogger conversionLogger, out int recordsDiscarded, out int basesDiscarded, bool includeFormulasForLookup, bool includeColorantData, IConversionLogger logger)
        {
            // Only the paint line is checked. _ifsFiles is assumed to have been set by the same
            // parse call.
            if (_cxf3PaintLine == null)
                throw new InvalidOperationException("ParseColoriMatchPaintLine must be run first");

            var data = BuildMatchriteDatabaseConverterData(colorants, canSizes, isMetric, isGeometrySphere, conversionLogger, includeFormulasForLookup, includeColorantData, logger);
            
            recordsDiscarded = _totalRecordsDiscarded;
            basesDiscarded = _totalBasesDiscarded;

            conversionLogger.LogInfo("iMatch input parsing complete.");

            LogResultInfo(conversionLogger, recordsDiscarded, basesDiscarded, data, includeFormulasForLookup);

            return data;
        }

        private static void LogResultInfo(IConversionLogger conversionLogger, int recordsDiscarded, int basesDiscarded,
            IMatchriteDatabaseConverterData converterData, bool includeFormulasForLookup)
        {
            // Counts distinct BaseIdentifierName values, so the same base name in two IFS files
            // counts as one converted base.
            var numberOfBasesWithFormulas = converterData.MatchriteDatabaseColors.Select(color => color.FormulaColorItem.BaseIdentifierName).Distinct().Count();
            var totalNumberConverted = converterData.MatchriteDatabaseColors.Count;

            // When base-only items are also included, totalNumberConverted counts them alongside
            // the formulas.
            if (includeFormulasForLookup)
            {
                conversionLogger.LogInfo("Formulas converted:" + totalNumberConverted);
                conversionLogger.LogInfo("Formulas discarded:" + recordsDiscarded);
            }

            conversionLogger.LogInfo("Bases converted:" + numberOfBasesWithFormulas);
            conversionLogger.LogInfo("Bases discarded:" + basesDiscarded);
        }

        /// <summary>
        /// Uses case-sensitive string Equals and returns the first can with that name, or null.
        /// </summary>
        private CanNameVolume GetMatchingCanNameVolume(string canName, IEnumerable<CanNameVolume> canSizes)
        {
            return canSizes.FirstOrDefault(canNameVolume => canNameVolume.Name.Equals(canName));
        }

        /// <summary>
        /// Sorts the caller's list in place. That sorted order fixes each can's bit in every
        /// CanSizeBitMask, its index in CanSizesList, and which can DefaultCanSize 0 points to.
        /// </summary>
        private IMatchriteDatabaseConverterData BuildMatchriteDatabaseConverterData(List<IFSColorant> colorants, List<CanNameVolume> canSizes, bool isMetric, bool isGeometrySphere, IConversionLogger conversionLogger, bool includeFormulasForLookup, bool includeColorantData, IConversionLogger logger)
        {
            canSizes.Sort();

            var colorantList = new SmartObservableCollection<ColorantValue>();
            // Remove(0, 1) drops the leading character, which is the "#" added by
            // PopulateIFSColorantsWithCxfRGBValues. An empty RGB string would throw here.
            colorantList.AddRange(colorants.Select(color => new ColorantValue{ ColorantId = color.Name, ARGB = color.RGB.Remove(0, 1) }));

            var canSizesWithVolumeInOz = new List<ICanSize>();

            for (int i = 0; i < canSizes.Count; i++)
            {
                // Despite its name, this holds the volume as supplied, which is in milliliters
                // when isMetric is set.
                var ounceVolume = canSizes[i].Volume;

                // For example, 946.35 mL / 29.5735296875 ≈ 32.0 oz. Non-metric volumes pass
                // through unchanged.
                var volume = isMetric ? ounceVolume / MillilitersInOunce : ounceVolume;
                
                canSizesWithVolumeInOz.Add(new CanSize(canSizes[i].Name, canSizes[i].Name, (float)volume, i));

                // The lookup returns canSizes[i] itself, or an earlier can with the same name. Its
                // Volume is overwritten with the ounce value, so the caller's objects and
                // canNameVolumeList end up holding ounces.
                var mapCanNameVolume = GetMatchingCanNameVolume(canSizes[i].Name, canSizes);
                if (mapCanNameVolume != null)
                    mapCanNameVolume.Volume = volume;
            }

            var canNameVolumeList = new SmartObservableCollection<CanNameVolume>();
            canNameVolumeList.AddRange(canSizes);

            var canSizesList = canSizes.Select(can => can.Name).ToList();
            // Both values come from the first IFS file and throw if the list is empty.
            // GeometrySphere is set on the delimiters object that is passed into the result.
            var fractionalDenominator = _ifsFiles[0].GetDelimiters().Units;
            var delimiters = _ifsFiles[0].GetDelimiters();
            delimiters.GeometrySphere = isGeometrySphere;
            List<string> customMessages;
            // The custom messages come back through the out parameter, and each formula's
            // PopupMessage refers to them by index.
            var matchRiteDbColorList = BuildMRDCDataItemList(colorants, canSizes, out customMessages, includeFormulasForLookup, includeColorantData, logger);
            if (includeFormulasForLookup)
            {
                // Removal can raise _totalRecordsDiscarded, which GetConverterData reads after
                // this method returns.
                PaintLineValidation.DiscardDuplicateRecipes(matchRiteDbColorList, conversionLogger, ref _totalRecordsDiscarded);
            }

            return new MatchriteDatabaseConverterData
                {
                    MatchriteDatabaseColors = matchRiteDbColorList,
                    CanNameVolumeList = canNameVolumeList,
                    ColorantValueList = colorantList,
                    CanSizeList = canSizesList,
                    CanSizesList = canSizesWithVolumeInOz,
                    DefaultCanSize = 0,
                    ColorantList = colorants.Select(color => color.Name).ToList(),
                    FractionalDenominator =  fractionalDenominator,
                    IsDelimitersSet = true,
                    DelimiterSettings = delimiters,
                    CustomMessages = customMessages,
                    IFSFiles = _cxf3PaintLine.IFSFiles
                };

        }

        /// <summary>
        /// With formulas included, the result holds base-only items first (when includeColorantData
        /// is set), then one item per recipe per matching IFS file. Without formulas it holds base
        /// items only, with no messages. Every call passes a new empty exclusion list, so no base
        /// is excluded here.
        /// </summary>
        private List<MatchriteDatabaseConverterDataItem> BuildMRDCDataItemList(List<IFSColorant> colorants, List<CanNameVolume> canSizes, out List<string> customMessages, bool includeFormulasForLookup, bool includeColorantData, IConversionLogger logger)
        {
            if (includeFormulasForLookup)
            {
                var bases = new List<MatchriteDatabaseConverterDataItem>();
                if (includeColorantData)
                {
                    bases = BuildMRDCDataItemListWithoutFormulas(canSizes, new List<MatchriteDatabaseConverterDataItem>(), logger);
                }
                bases.AddRange(BuildMRDCDataItemListWithFormulas(colorants, canSizes, out customMessages));
                return bases;
            }
            customMessages = new List<string>();
            return BuildMRDCDataItemListWithoutFormulas(canSizes, new List<MatchriteDatabaseConverterDataItem>(), logger);
        }

        private List<MatchriteDatabaseConverterDataItem> BuildMRDCDataItemListWithoutFormulas(
            List<CanNameVolume> canSizes, IEnumerable<MatchriteDatabaseConverterDataItem> basesToExclude, IConversionLogger logger)
        {
            // Only a null list is rejected. An empty list excludes nothing.
            if (basesToExclude == null)
            {
                throw new ArgumentNullException("basesToExclude");
            }
            var dataItems = new List<MatchriteDatabaseConverterDataItem>();

            foreach (var ifsFile in _ifsFiles)
            {
                // The mask depends only on the file, so all of its bases share it.
                var canSizeBitMask = BuildCanSizeBitMask(canSizes, ifsFile.GetEnabledCanSizes());

                // A base is skipped when an existing item already has the same IFS file name and
                // base display name. Distinct relies on IFSColorant's own equality.
                var bases = ifsFile.GetColorants()
                                   .Where(colorant => colorant.IsBase && !basesToExclude.Any(item => item.FormulaColorItem.CalSetName == ifsFile.IfsFilename && item.FormulaColorItem.BaseDisplayName == colorant.Name))
                                   .Distinct();

                var sortedBases = SortBases(ifsFile, bases, logger);

                foreach (var base_ in sortedBases)
                {
                    // Depends only on the file, so every base of a file gets the same smallest
                    // enabled can.
                    var smallestCanSizeForRecipe = GetSmallestCanSizeForRecipe(ifsFile, canSizes);
                    var matchriteDatabaseConverterDataItem = new MatchriteDatabaseConverterDataItem
                    {
                        CanSizeBitMask = canSizeBitMask,

                        DateStored = DateTime.Now,
                        FormulaColorItem = new FormulaColorItem
                        {
                            BaseDisplayName = base_.Name,
                            BaseIdentifierName = base_.Name,
                            PaintProduct = ifsFile.GetProductName(),
                            Option1Value = ifsFile.GetProductName(),
                            CalSetName = ifsFile.IfsFilename,
                            CanSize = smallestCanSizeForRecipe.Name,
                            CanVolume = (float)smallestCanSizeForRecipe.Volume,
                            DefaultCanSize = smallestCanSizeForRecipe.Name,
                            PopupMessage = "-1"
                        }
                    };

                    dataItems.Add(matchriteDatabaseConverterDataItem);
                }
            }

            return dataItems;
        }

        /// <summary>
        /// Orders the bases by the file's sorted resin IDs, matched on IdNumber, and logs IDs that
        /// have no base. For example, IDs [3, 1] with bases 1, 2 and 3 give 3, 1, 2. A repeated ID
        /// adds its base twice.
        /// </summary>
        private static IEnumerable<IFSColorant> SortBases(IIFSFile ifsFile, IEnumerable<IFSColorant> allBases, IConversionLogger logger)
        {
            var resinIDs = ifsFile.GetSortedResinIDs();
            var sortedBases = new List<IFSColorant>();
            foreach (var id in resinIDs)
            {
                var base_ = allBases.FirstOrDefault(ifsColorant => ifsColorant.IdNumber == id);
                if (base_ != null)
                {
                    sortedBases.Add(base_);
                }
                else
                {
                    logger.LogWarning(string.Format("The base IDNumber[{0}] specified by the SortedResinIDs in IFS file [{1}] does not exist", id, ifsFile.IfsFilename));
                }
            }

            // Make any base that was not specified in the SortedResinIDs the next available bases in the list
            foreach (var ifsColorant in allBases.Where(ifsColorant => !sortedBases.Contains(ifsColorant)))
            {
                sortedBases.Add(ifsColorant);
            }

            return sortedBases;
        }

        /// <summary>
        /// The first colorant of each recipe is its base. Each IFS file that holds that base's ID
        /// yields one record, and recipes with no colorants yield none.
        /// </summary>
        private IEnumerable<MatchriteDatabaseConverterDataItem> BuildMRDCDataItemListWithFormulas(List<IFSColorant> colorants, List<CanNameVolume> canSizes, out List<string> customMessages)
        {
            var dataItems = new List<MatchriteDatabaseConverterDataItem>();
            // Index 0 is reserved for "no comment". Comments null, "A", "B", "A" build ["", "A",
            // "B"] with ids "0", "1", "2", "1"; removing "" at the end leaves ["A", "B"].
            customMessages = new List<string> { String.Empty };

            foreach (var colorItem in _cxf3PaintLine.Cxf3ColorItems)
            {
                foreach (var recipe in colorItem.Cxf3Recipes)
                {
                    if (recipe.Colorants.Any())
                    {
                        // The recipe is updated in place so that a missing comment maps to index
                        // 0.
                        if (recipe.Comments == null)
                        {
                            recipe.Comments = String.Empty;
                        }

                        if (!customMessages.Contains(recipe.Comments))
                        {
                            customMessages.Add(recipe.Comments);
                        }

                        var messageId = customMessages.IndexOf(recipe.Comments).ToString(CultureInfo.InvariantCulture);

                        foreach (var ifsFile in _ifsFiles.Where(file => file.HasColorantForID(recipe.Colorants[0].Id)))
                        {
                            // The specification depends only on the recipe, but it is fetched
                            // again for each matching IFS file.
                            var colorSpec = _cxf3PaintLine.GetCxf3ColorSpecification(recipe.ColorSpecification);
                            var delimiters = ifsFile.GetDelimiters();
                            var canSizeBitMask = BuildCanSizeBitMask(canSizes, ifsFile.GetEnabledCanSizes());
                            var formulaColorItem = BuildFormulaColorItem(colorItem, recipe, ifsFile, colorants, canSizes, colorSpec, delimiters, messageId);

                            var matchriteDatabaseConverterDataItem = new MatchriteDatabaseConverterDataItem
                            {
                                CanSizeBitMask = canSizeBitMask,

                                DateStored = DateTime.Now,
                                FormulaColorItem = formulaColorItem
                            };

                            dataItems.Add(matchriteDatabaseConverterDataItem);
                        }
                    }
                }
            }

            customMessages.Remove(String.Empty);
            return dataItems;

        }

        /// <summary>
        /// Looks up the IdNumber of the recipe's base in this IFS file and returns its prefill
        /// amount, in fluid ounces, for the smallest enabled can.
        /// </summary>
        private static double GetSmallestPrefillAmountForRecipe(IIFSFile ifsFile, IEnumerable<CanNameVolume> canSizes, Cxf3Recipe recipe)
        {
            var colorIdNum = ifsFile.GetColorantForID(recipe.Colorants[0].Id).IdNumber;
            var amount = ifsFile.GetPrefillAmountFlOz(colorIdNum, GetSmallestCanSizeForRecipe(ifsFile, canSizes).Name);
            return amount;

        }

        /// <summary>
        /// First throws when none of the file's enabled can names appears in canSizes.
        /// </summary>
        private static CanNameVolume GetSmallestCanSizeForRecipe(IIFSFile ifsFile, IEnumerable<CanNameVolume> canSizes)
        {
            var list = GetOrderedCans(ifsFile.GetEnabledCanSizes(), canSizes);

            return list.First();
        }

        /// <summary>
        /// Keeps only cans whose names are enabled and orders them by ascending volume. OrderBy is
        /// stable, so cans with equal volumes keep their order in canSizes.
        /// </summary>
        private static List<CanNameVolume> GetOrderedCans(IList<string> enabledCans, IEnumerable<CanNameVolume> canSizes)
        {
            var list =
                canSizes.Where(can => enabledCans.Contains(can.Name))
                        .OrderBy(can => can.Volume);

            return list.ToList();
        }

        /// <summary>
        /// BaseDisplayName comes from the IFS colorant found by ID, while BaseIdentifierName and
        /// the collection item's Base come from the CXF colorant name, so the two can differ.
        /// </summary>
        private static IFormulaColorItem BuildFormulaColorItem(Cxf3ColorItem colorItem, Cxf3Recipe recipe, IIFSFile ifsFile,
                                                               List<IFSColorant> colorants, IEnumerable<CanNameVolume> canSizes,
                                                               Cxf3ColorSpecification colorSpec,
                                                               IFormulaDisplaySettings delimiters, string messageId)
        {
            var smallestCanSizeForRecipe = GetSmallestCanSizeForRecipe(ifsFile, canSizes);
            var prefillAmount = GetSmallestPrefillAmountForRecipe(ifsFile, canSizes, recipe);
            var formulaColorItem = new FormulaColorItem()
            {
                ColorCollectionItem = BuildColorCollectionItem(colorItem, recipe, colorSpec),
                PigmentQuantityList = BuildPigmentQuantityList(recipe, delimiters, prefillAmount, colorants),
                GeneratedFormulaType = EGeneratedFormulaType.Standard,
                CanSize = smallestCanSizeForRecipe.Name,
                CanVolume = (float)smallestCanSizeForRecipe.Volume,
                DefaultCanSize = smallestCanSizeForRecipe.Name,
                BaseDisplayName = ifsFile.GetColorantForID(recipe.Colorants[0].Id).Name,
                BaseIdentifierName = recipe.Colorants[0].Name,
                CalSetName = ifsFile.IfsFilename,
                PaintProduct = ifsFile.GetProductName(),
                Option1Value = ifsFile.GetProductName(),
                PopupMessage = messageId
            };

            return formulaColorItem;
        }

        /// <summary>
        /// Unlike the fandeck path, every reflectance set is kept here, not just the first.
        /// </summary>
        private static IColorCollectionItem BuildColorCollectionItem(Cxf3ColorItem colorItem, Cxf3Recipe recipe, Cxf3ColorSpecification colorSpec)
        {
            return new ColorCollectionItem
            {
                BarCode = colorItem.ColorBarCode,
                Base = recipe.Colorants[0].Name,
                ColorCollection = colorItem.ColorCollection,
                Name = colorItem.ColorName,
                Number = colorItem.ColorNumber,
                Reflectances = BuildReflectancesList(colorItem, colorSpec)
            };
        }

        private static List<Reflectance> BuildReflectancesList(Cxf3ColorItem colorItem, Cxf3ColorSpecification colorSpec)
        {
            var reflectanceList = new List<Reflectance>();
            foreach (var cxf3Reflectance in colorItem.Cxf3Reflectances)
            {
                var reflectance = new Reflectance
                {
                    Geometry = colorSpec.Geometry,
                    InstrumentName = colorSpec.InstrumentModel,
                    ReflectanceValues = new List<ReflectanceValue>()
                };

                // This is the exclusive end wavelength: 31 values starting at 400 nm in 10 nm
                // steps give 31 × 10 + 400 = 710, so the loop covers 400 to 700. An increment of
                // zero yields no values.
                var numWavelengths = cxf3Reflectance.ReflectanceValues.Length * colorSpec.WavelengthIncrement + colorSpec.StartWavelength;

                var matchingRefArrayIndex = 0;
                for (int i = colorSpec.StartWavelength; i < numWavelengths; i += colorSpec.WavelengthIncrement)
                {
                    reflectance.ReflectanceValues.Add(new ReflectanceValue
                    {
                        Wavelength = i,
                        Value = Convert.ToSingle(cxf3Reflectance.ReflectanceValues[matchingRefArrayIndex])
                    });
                    matchingRefArrayIndex++;
                }
                reflectanceList.Add(reflectance);
            }
            return reflectanceList;
        }

        /// <summary>
        /// Converts each tint's volume percentage into an amount for the prefill volume, skipping
        /// the base at index 0. For example, a base at 90 %, a tint at 4.5 % and a prefill of 2
        /// give (4.5 / 90) × 2 = 0.1.
        /// </summary>
        private static IList<IPigmentQuantity> BuildPigmentQuantityList(Cxf3Recipe recipe,
                                                                        IFormulaDisplaySettings delimiters,
                                                                        double prefillVolume,
                                                                        List<IFSColorant> colorants)
        {
            var pigmentQuantityList = new List<IPigmentQuantity>();
            // The scaler is built from the file's four delimiter values and is applied to each
            // quantity after its Amount is set.
            var scaler = new FormulaScaler(delimiters.MajorValue.ToFloat(), delimiters.MinorValue.ToFloat(), delimiters.SubMinorValue.ToFloat(), delimiters.SubSubMinorValue.ToFloat());

            var lastBasePercent = recipe.Colorants[0].PercentVolume;
            for (var i = 1; i < recipe.Colorants.Count; i++)
            {
                Cxf3Colorant colorant = recipe.Colorants[i];
                // First throws if a tint's name is missing from the colorants passed to
                // GetConverterData.
                var ifsColorant = colorants.First(color => color.Name == colorant.Name);
                double amount = (colorant.PercentVolume / lastBasePercent) * prefillVolume;
                var pquant = new PigmentQuantity
                    {
                        PigmentName = colorant.Name,
                        Amount = amount,
                        ARGB = ifsColorant.RGB
                    };
                scaler.GetPartsFromVolume(pquant);

                pigmentQuantityList.Add(pquant);
            }
            return pigmentQuantityList;
        }

        /// <summary>
        /// Bit i is set when the i-th can in the sorted list is enabled. For [quart, gallon, 5gal]
        /// with only gallon enabled, the mask is binary 010, which is 2. C# masks int shift counts
        /// to five bits, so a 33rd can would reuse bit 0.
        /// </summary>
        private static int BuildCanSizeBitMask(List<CanNameVolume> canList, IList<string> enabledCanSizes)
        {
            var list = GetOrderedCans(enabledCanSizes, canList);

            var bitMask = 0;
            for (var i = 0; i < canList.Count; i++)
            {
                if (enabledCanSizes.Contains(canList[i].Name))
                {
                    bitMask |= (1 << i);
                }
            }
            return bitMask;
        }

        /// <summary>
        /// Collects the non-base colorants of every IFS file. Distinct uses IFSColorant's own
        /// equality.
        /// </summary>
        private static List<IFSColorant> BuildColorantList(IEnumerable<IIFSFile> ifsFiles)
        {
            var colorants = new List<IFSColorant>();
            colorants.AddRange(ifsFiles.SelectMany(ifsFile => ifsFile.GetColorants().Where(ifsColorant => !ifsColorant.IsBase)));
            return colorants.Distinct().ToList();
        }

        /// <summary>
        /// Gathers the enabled cans of every IFS file that holds the base ID of at least one
        /// non-empty recipe, with repeated names removed.
        /// </summary>
        private static List<string> BuildCanList(IEnumerable<Cxf3ColorItem> colorItems, IList<IIFSFile> ifsFiles)
        {
            var cans = new List<string>();
            foreach (var colorItem in colorItems)
            {
                foreach (var recipe in colorItem.Cxf3Recipes)
                {
                    if (recipe.Colorants.Any())
                    {
                        var baseColorID = recipe.Colorants[0].Id;
                        foreach (var file in ifsFiles.Where(file => file.HasColorantForID(baseColorID)))
                        {
                            cans.AddRange(file.GetEnabledCanSizes());
                        }
                    }
                }
            }
            return cans.Distinct().ToList();
        }
    }
}
