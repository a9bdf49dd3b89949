/*
 * Loads a paint database from a directory of text files into a PaintDatabase. LoadDatabase checks
 * the directory and reads NAME.DAT for the database identity. It then loads can sizes sorted by
 * number and the alternate base names, and finally parses OPTIONS2.DAT or, failing that,
 * OPTIONS.DAT. The options parse reads category lines first and colorant lines after them, because
 * colorant lines refer to categories and options by position and to can sizes by position in the
 * sorted list. Missing files raise FileNotFoundException, and category data with no valid type or
 * selection count raises ApplicationException.
 */
namespace WombatLegacy.Dao
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;
    using log4net;
    using Properties;
    using SoldaTix;
    using SoldaTix.CanSizes;
    using SoldaTix.Paint;
    using SoldaTix.ProductOptions;
    using SoldaTix.Utility;
    using Encoding = System.Text.Encoding;

    #endregion

    public class PaintDatabaseFactory
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(PaintDatabaseFactory));
        /// <summary>
        /// Optional file; LoadSpecialMenuData returns null when it is absent.
        /// </summary>
        private const string MenuSpecialDataFileName = "MenuSpecialData.xml";
        private readonly CanSizeIniFactory _canSizeIniFactory;
        private readonly BaseTblFactory _baseTblFactory;

        public PaintDatabaseFactory(CanSizeIniFactory canSizeIniFactory, BaseTblFactory baseTblFactory)
        {
            _canSizeIniFactory = canSizeIniFactory;
            _baseTblFactory = baseTblFactory;
        }

        /// <summary>
        /// Leaves both factory fields null while LoadDatabase passes them on, so this constructor
        /// suits subclasses that override the virtual members.
        /// </summary>
        protected PaintDatabaseFactory()
        {
        }

        public virtual IPaintDatabase LoadDatabase(string databasePath)
        {
            Log.Info(string.Format("Loading 703 Paint database [{0}]", databasePath));

            // Checked first so a wrong path fails with its own error rather than as a missing
            // NAME.DAT.
            if (!Directory.Exists(databasePath))
            {
                Log.Error(string.Format("Failed to load 703 database because it cannot be found at this path [{0}]",
                                        databasePath));
                // The user-facing message comes from a resource string formatted with the missing
                // path.
                throw new FileNotFoundException(string.Format(Strings.FailedToLoadDatabaseDatabase, databasePath));
            }

            // NAME.DAT is read before anything else; without it loading stops before can sizes or
            // options are touched.
            PaintDatabase paintDatabase = CreatePaintDatabaseFromNameDat(databasePath);

            // Can sizes must be loaded before base names and options, because both are matched
            // against this sorted list.
            List<ICanSize> allSupportedCanSizes = LoadCanSizesIniSortByCanIndex(databasePath);
            Dictionary<BaseAltNameKey, string> alternateBaseNames = LoadAlternateBaseNames(databasePath,
                                                                                           allSupportedCanSizes);

            // Fills paintDatabase in place with categories, colorant paths, can sizes and bases.
            LoadMenuOptionsToPaintDatabase(databasePath, paintDatabase, allSupportedCanSizes, alternateBaseNames);

            return paintDatabase;
        }

        public virtual SpecialMenuData LoadSpecialMenuData(string databasePath)
        {
            string menuSpecialDataFile = Path.Combine(databasePath, MenuSpecialDataFileName);

            // Absence is not an error here; callers receive null and must check for it.
            if (!File.Exists(menuSpecialDataFile))
            {
                return null;
            }

            string contents = File.ReadAllText(menuSpecialDataFile);
            // The whole file is parsed at once, so malformed XML throws from XDocument.Parse.
            return new SpecialMenuData(XDocument.Parse(contents));
        }

        private List<ICanSize> LoadCanSizesIniSortByCanIndex(string databasePath)
        {
            List<ICanSize> allSupportedCanSizes = new DefaultCanSize(databasePath, _canSizeIniFactory).LoadDefaultCanSizes();
            // Sorted ascending by Number because ParseCanSizes and ParseBases pick sizes by
            // position. Character i of a can flag string therefore refers to the i-th smallest can
            // number.
            allSupportedCanSizes.Sort((left, right) => left.Number.CompareTo(right.Number));
            return allSupportedCanSizes;
        }

        private Dictionary<BaseAltNameKey, string> LoadAlternateBaseNames(string databasePath,
                                                                          List<ICanSize> allSupportedCanSizes)
        {
            // An empty result makes ParseBases use each base file name as its own display name.
            return _baseTblFactory.LoadAlternateBaseNames(databasePath, allSupportedCanSizes);
        }

        private static void LoadMenuOptionsToPaintDatabase(string path, PaintDatabase paintDatabase,
                                                           List<ICanSize> allSupportedCanSizes,
                                                           Dictionary<BaseAltNameKey, string> alternateBaseNames)
        {
            const string option2FileName = "OPTIONS2.DAT";
            string option2FilePath = Path.Combine(path, option2FileName);

            // OPTIONS2.DAT wins when both files exist; OPTIONS.DAT is only a fallback, and finding
            // neither is fatal.
            if (File.Exists(option2FilePath))
            {
                LoadOption2DatToPaintDatabase(option2FilePath, paintDatabase, allSupportedCanSizes, alternateBaseNames);
            }
            else
            {
                const string optionFileName = "OPTIONS.DAT";
                string optionFilePath = Path.Combine(path, optionFileName);

                if (!File.Exists(optionFilePath))
                {
                    Log.Error(string.Format(
                            "Failed to load 703 database because it does not contain an OPTIONS.DAT [{0}] or OPTIONS2.Dat file [{1}]",
                            optionFilePath, option2FilePath));
                    throw new FileNotFoundException(string.Format(Strings.FailedToLoadDatabaseFile, optionFilePath));
                }

                LoadOptionDatToPaintDatabase(optionFilePath, paintDatabase, allSupportedCanSizes, alternateBaseNames);
            }
        }

        private static void LoadOption2DatToPaintDatabase(string option2Path, PaintDatabase paintDatabase,
                                                          List<ICanSize> allSupportedCanSizes,
                                                          Dictionary<BaseAltNameKey, string> alternateBaseNames)
        {
            // Decoded as Windows-1252; with byte order mark detection off, a BOM would not switch
            // the decoding.
            var fileEncoding = Encoding.GetEncoding("Windows-1252");
            using (var optionDatStream = new StreamReader(option2Path, fileEncoding, false))
            {
                optionDatStream.ReadLine(); // Throw away 01/28/17 info line

                // The second line gives how many category lines follow; Int32.Parse throws
                // FormatException if it is not a plain integer.
                int noOfCategories = Int32.Parse(optionDatStream.ReadLine());

                for (int index = 0; index < noOfCategories; index++) //Note: File is 1 based, but index variable is 0 based
                {
                    // All categories must be added before the colorant lines are parsed, since
                    // those look options up by category position.
                    paintDatabase.AddCategory(ParseCategory(optionDatStream));
                }

                ParseOption2ColorantAndBasesInfo(optionDatStream, paintDatabase, allSupportedCanSizes,
                                                 alternateBaseNames);
            }
        }

        private static void LoadOptionDatToPaintDatabase(string optionPath, PaintDatabase paintDatabase,
                                                         List<ICanSize> allSupportedCanSizes, Dictionary<BaseAltNameKey, string> alternateBaseNames)
        {
            // Reads the same header and category layout as LoadOption2DatToPaintDatabase; only the
            // colorant path lines after it use a different format.
            var fileEncoding = Encoding.GetEncoding("Windows-1252");
            using (var optionDatStream = new StreamReader(optionPath, fileEncoding, false))
            {
                optionDatStream.ReadLine(); // Throw away 01/28/17 info line

                int noOfCategories = Int32.Parse(optionDatStream.ReadLine());

                for (int index = 0; index < noOfCategories; index++) //Note: File is 1 based, but index variable is 0 based
                {
                    paintDatabase.AddCategory(ParseCategory(optionDatStream));
                }

                // Every line left after the categories is a colorant path or availability line.
                ParseColorantAndBasesInfo(optionDatStream, paintDatabase, allSupportedCanSizes, alternateBaseNames);
            }
        }

        private static void ParseOption2ColorantAndBasesInfo(TextReader optionDatStream, PaintDatabase paintDatabase,
                                                             List<ICanSize> allSupportedCanSizes,
                                                             Dictionary<BaseAltNameKey, string> alternateBaseNames)
        {
            // Reads to end of file; lines matching neither format below, such as blank ones, are
            // skipped.
            for (string colorAndBaseInfo = optionDatStream.ReadLine(); colorAndBaseInfo != null; colorAndBaseInfo = optionDatStream.ReadLine())
            {
                string[] lineItems = colorAndBaseInfo.Split(',');

                // A path definition has one decimal option index per category plus the colorant
                // file. For example, with three categories "0,2,1,a.xc" has four items.
                int expectedColorantPathDefinitionSize = paintDatabase.GetOptionCategories().Count + 1;

                // The path check runs first, so a line that fits both shapes is taken as a path
                // definition.
                if (lineItems.Length == expectedColorantPathDefinitionSize && lineItems[lineItems.Length - 1].ToLower().EndsWith(".xc"))
                {
                    // The selections are keyed to the colorant file named in the last item.
                    paintDatabase.AddColorantFileOptionPath(ParseCategorySelections(lineItems, paintDatabase),
                                                            lineItems[lineItems.Length - 1]);
                }
                else if (lineItems.Length >= 3 && lineItems[0].ToLower().EndsWith(".xc"))
                {
                    // Otherwise, a line starting with a colorant file gives availability as file,
                    // can flag string, an item not read here, then base file names.
                    paintDatabase.AddCanSizesForColorantFile(lineItems[0],
                                                             ParseCanSizes(lineItems[1], allSupportedCanSizes));
                    // Can sizes are registered for the colorant file first, then bases for each of
                    // those sizes.
                    ParseBases(lineItems, paintDatabase, allSupportedCanSizes, alternateBaseNames);
                }
            }
        }

        private static void ParseBases(IList<string> optionsBaseItems, PaintDatabase paintDatabase,
                                       IList<ICanSize> allSupportedCanSizes, IDictionary<BaseAltNameKey, string> alternateBaseNames)
        {
            string colorantFileName = optionsBaseItems[0];
            // One flag character per sorted can size; only '1' marks a size as available.
            string canSizeBaseAvailabilities = optionsBaseItems[1];

            for (int canIndex = 0; canIndex < canSizeBaseAvailabilities.Length; canIndex++)
            {
                if (canSizeBaseAvailabilities[canIndex] == '1')
                {
                    List<IBase> availableBases = new List<IBase>();
                    // Base indices are 1-based and follow position on the line, not how many bases
                    // were added.
                    int baseIndex = 1;

                    // Base file names start at item 3; item 2 is never read.
                    for (int baseItemIndex = 3; baseItemIndex < optionsBaseItems.Count; baseItemIndex++)
                    {
                        string baseFileName = optionsBaseItems[baseItemIndex];
                        var key = new BaseAltNameKey(colorantFileName, allSupportedCanSizes[canIndex], baseFileName);
                        // With an empty dictionary every base is used under its own file name.
                        // Otherwise only bases that have an entry for this colorant, can and base
                        // are added, and the rest are dropped.
                        if (HasAlternateBaseNames(alternateBaseNames))
                        {
                            availableBases.Add(new Base(baseFileName, baseFileName, baseIndex));
                        }
                        else if (alternateBaseNames.ContainsKey(key))
                        {
                            availableBases.Add(
                                    new Base(baseFileName, alternateBaseNames[key], baseIndex));
                        }

                        // Advances even for dropped bases, so items 3, 4 and 5 always get indices
                        // 1, 2 and 3.
                        baseIndex++;
                    }

                    // Called once per available can, possibly with an empty list when no base had
                    // an alternate name.
                    paintDatabase.AddBasesForColorantAndCan(colorantFileName, allSupportedCanSizes[canIndex], availableBases);
                }
            }
        }

        private static bool HasAlternateBaseNames(IDictionary<BaseAltNameKey, string> alternateBaseNames)
        {
            // True only when the dictionary is empty, which makes ParseBases skip the lookup.
            return alternateBaseNames.Count == 0;
        }

        private static List<ICanSize> ParseCanSizes(string availableQuantities,
                                                    IList<ICanSize> allSupportedCanSizes)
        {
            List<ICanSize> canSizes = new List<ICanSize>();

            // For example, "101" yields the sorted sizes at positions 0 and 2. A flag string
            // longer than the size list makes the indexer throw ArgumentOutOfRangeException.
            for (int canIndex = 0; canIndex < availableQuantities.Length; canIndex++)
            {
                if (availableQuantities[canIndex] == '1')
                {
                    canSizes.Add(allSupportedCanSizes[canIndex]);
                }
            }

            return canSizes;
        }

        private static void ParseColorantAndBasesInfo(TextReader optionDatStream, PaintDatabase paintDatabase,
                                                       List<ICanSize> allSupportedCanSizes, Dictionary<BaseAltNameKey, string> alternateBaseNames)
        {
            for (string colorAndBaseInfo = optionDatStream.ReadLine(); colorAndBaseInfo != null; colorAndBaseInfo = optionDatStream.ReadLine())
            {
                string[] lineItems = colorAndBaseInfo.Split(',');

                // OPTIONS.DAT path definitions have exactly two items: an encoded selection string
                // with one character per category, then the colorant file.
                if (lineItems.Length == 2 && lineItems[1].ToLower().EndsWith(".xc"))
                {
                    paintDatabase.AddColorantFileOptionPath(ParseCategorySelections(lineItems[0], paintDatabase),
                                                            lineItems[1]);
                }
                else if (lineItems.Length >= 3 && lineItems[0].ToLower().EndsWith(".xc"))
                {
                    paintDatabase.AddCanSizesForColorantFile(lineItems[0], ParseCanSizes(lineItems[1], allSupportedCanSizes));
                    ParseBases(lineItems, paintDatabase, allSupportedCanSizes, alternateBaseNames);
                }
            }
        }

        private static CategorySelections ParseCategorySelections(IList<string> lineItems, PaintDatabase paintDatabase)
        {
            // Every item but the last is a decimal option index, the n-th for the n-th category;
            // the last item is the colorant file and is not read here.
            List<Option> selectedOptions = new List<Option>(lineItems.Count - 1);

            for (int index = 0; index < lineItems.Count - 1; index++)
            {
                int optionIndex = Int32.Parse(lineItems[index]);
                // Int32.Parse throws on a non-number, and the Options indexer throws on an index
                // past the category's options.
                selectedOptions.Add(paintDatabase.GetOptionCategories()[index].Options[optionIndex]);
            }

            return CreateCategorySelection(selectedOptions);
        }

        private static CategorySelections ParseCategorySelections(string pathDefinition, IPaintDatabase paintDatabase)
        {
            int numberOfCategories = paintDatabase.GetOptionCategories().Count;
            // A length mismatch is only logged, and characters beyond the category count are
            // ignored.
            if (pathDefinition.Length != numberOfCategories)
            {
                Log.Warn(string.Format(
                        "The number of colorant path definition selections [{0}] does not match the supported number of category options [{1}] in database {2}.  This database is technically illegal, but we will load it anyways.",
                        pathDefinition.Length, numberOfCategories, paintDatabase.DatabasePartNumber));
            }

            List<Option> selectedOptions = new List<Option>(numberOfCategories);
            for (int index = 0; index < numberOfCategories; index++)
            {
                int optionIndex;

                // One character per category: digits give 0 to 9 and letters from 'A' give 10
                // upward. For example, "02B" selects options 0, 2 and 11 of the first three
                // categories.
                if (pathDefinition[index] >= 'A')
                {
                    optionIndex = pathDefinition[index] - 'A' + 10;
                }
                else
                {
                    // Characters below 'A' are read as digits, so '7' gives option 7.
                    optionIndex = pathDefinition[index] - '0';
                }

                selectedOptions.Add(paintDatabase.GetOptionCategories()[index].Options[optionIndex]);
            }

            return CreateCategorySelection(selectedOptions);
        }

        private static CategorySelections CreateCategorySelection(IList<Option> selectedOptions)
        {
            // CategorySelections accepts one to four options; any other count, including zero, is
            // logged and raises ApplicationException.
            switch (selectedOptions.Count)
            {
                case 1:
                    return new CategorySelections(selectedOptions[0]);
                case 2:
                    return new CategorySelections(selectedOptions[0], selectedOptions[1]);
                case 3:
                    return new CategorySelections(selectedOptions[0], selectedOptions[1],
                                                  selectedOptions[2]);
                case 4:
                    return new CategorySelections(selectedOptions[0], selectedOptions[1],
                                                  selectedOptions[2], selectedOptions[3]);

                default:
                    Log.Error(string.Format(
                            "Failed to parse the colorant path definition because it has an invalid number of options [{0}].  1-4 are the only valid number.",
                            selectedOptions.Count));
                    throw new ApplicationException("Failed to parse the colorant path definition");
            }
        }

        private static Category ParseCategory(TextReader optionDat)
        {
            // Reads exactly one line, then removes items StringUtils.IsEmpty reports as empty
            // before any position is used. Positions below therefore count only the items that
            // remain.
            string[] categoryLineItems = optionDat.ReadLine().Split(',');
            categoryLineItems = categoryLineItems.Where(categoryLineItem => !StringUtils.IsEmpty(categoryLineItem)).ToArray();

            // A first item of "PL" marks a product line category; anything else must start with a
            // numeric category index.
            if (categoryLineItems[0].Equals("PL"))
            {
                return CreateProductLineCategory(categoryLineItems);
            }
            return CreateNormalCategory(categoryLineItems);
        }

        private static Category CreateNormalCategory(string[] categoryLineItems)
        {
            // Layout: category index, option count, two items not read, name, then option pairs
            // from item 5, each pair passed to Option as its two arguments.
            int categoryIndex = Int32.Parse(categoryLineItems[0]);
            int noOfOptions = Int32.Parse(categoryLineItems[1]);
            string categoryName = categoryLineItems[4];

            // A pair count that differs from the declared option count is only written to the
            // console, and the pairs on the line are still loaded. For example, an option count of
            // 3 expects 5 + 6 = 11 items.
            if ((categoryLineItems.Length - 5) != noOfOptions * 2)
            {
                string message =
                        $"The number of options for category index {categoryIndex} does not match the number of available category options";
                Console.WriteLine(message);
            }

            List<Option> options = new List<Option>(noOfOptions);
            for (int i = 5; i < categoryLineItems.Length; i += 2) //Options start after ver/date
            {
                options.Add(new Option(categoryLineItems[i], categoryLineItems[i + 1]));
            }
            return new Category(categoryName, GetCategoryTypeForIndex(categoryIndex), options);
        }

        private static ECategoryType GetCategoryTypeForIndex(int categoryIndex)
        {
            // Only indices 0, 1 and 2 are valid; any other index in a normal category line raises
            // ApplicationException.
            switch (categoryIndex)
            {
                case 0:
                    return ECategoryType.CanVariable;
                case 1:
                    return ECategoryType.BaseType;
                case 2:
                    return ECategoryType.ColorantType;

                default:
                    throw new ApplicationException($"Category Index [{categoryIndex}] is invalid");
            }
        }

        private static Category CreateProductLineCategory(string[] categoryLineItems)
        {
            List<Option> options = new List<Option>(categoryLineItems.Length);
            // Items 0 ("PL") and 1 are skipped; each later item becomes an option with an empty
            // second value.
            for (int i = 2; i < categoryLineItems.Length; i++)
            {
                options.Add(new Option(categoryLineItems[i], string.Empty));
            }

            // The category name comes from a resource string, not from the file.
            return new Category(Strings.ProductLine, ECategoryType.ProductLine, options);
        }

        private static PaintDatabase CreatePaintDatabaseFromNameDat(string path)
        {
            // The same file name NameDatBuilder writes.
            string nameDatFile = Path.Combine(path, "NAME.DAT");
            if (!File.Exists(nameDatFile))
            {
                Log.Error(string.Format(
                        "Failed to load 703 database because it does not contain a NAME.DAT file [{0}]",
                        nameDatFile));
                throw new FileNotFoundException(string.Format(Strings.FailedToLoadDatabaseFile, nameDatFile));
            }

            // Lines are read in the order NameDatBuilder writes them, so part number, version and
            // name land in that order. A file with fewer than three lines leaves the missing
            // values null.
            using (StreamReader sr = File.OpenText(nameDatFile))
            {
                var versionNumber = sr.ReadLine();
                var nameDatVersion = sr.ReadLine();
                var databaseName = sr.ReadLine();

                return new PaintDatabase(databaseName, path, versionNumber, nameDatVersion);
            }
        }

        #region Overides of PaintDatabaseFactory

        public IPaintDatabase Load803Database(string path)
        {
            // Returns null for every path.
            return null;
        }

        public IDelimiters GetDelimiters(IDatabase database)
        {
            // Builds a new NameDat from the database path on each call; nothing is cached.
            return new NameDat(database.Path);
        }

        #endregion
    }
}
