/*
 * Reads a paint database's options.xml tree of nested MenuOption and Option elements to answer
 * questions about categories, filtered options, bases, can sizes, illuminants and source data.
 * Each parsed options.xml is cached per database, and the product-name mapping is also loaded once
 * per database. Most queries walk a selection path (one value per category) down from the
 * PaintDatabase element to find a subtree. They then search that subtree for "Can Size" menus,
 * whose options in turn hold the base menus. Delimiters are read from a separate delimiter.xml,
 * which is loaded again on each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using log4net;
using SoldaTix;
using SoldaTix.BaseBarcode;
using SoldaTix.CanSizes;
using SoldaTix.Paint;
using SoldaTix.ProductNames;
using SoldaTix.ProductOptions;
using SoldaTix.Utility;
using WombatLegacy.BaseBarcode;
using WombatLegacy.Formulation;

namespace WombatLegacy.Dao
{
	/// <summary>
	/// Answers database queries for 803-format databases. Several interface members are fixed
	/// stubs: they return empty strings, false or a null barcode reader, or they throw
	/// NotSupportedException.
	/// </summary>
	public class PaintDatabasedao803 : IPaintDatabaseDao803
	{
        private static readonly ILog Log = LogManager.GetLogger(typeof(PaintDatabasedao803));

        /// <summary>
        /// Element and child names used in options.xml queries. Each Option's displayed text is
        /// read from its "value" child.
        /// </summary>
        private const string MenuOption = "MenuOption";
        private const string Option = "Option";
        private const string Value = "value";
        private const string SourceData = "SourceData";
        private const string ProductLineMenuOptionName = "Product Line";
        /// <summary>
        /// Compared against a MenuOption's ID attribute to find the product-line menus that hold
        /// AutoIlluminant values.
        /// </summary>
        private const string ProductLineMenuOptionID = "4";
        /// <summary>
        /// Compared against a MenuOption's ID attribute to find base menus. Options in these menus
        /// are shown by their retail name instead of their value.
        /// </summary>
        private const string BaseMenuOptionID = "6";

        private readonly IProductNameFactory _productNameFactory;
        private readonly FormulaDisplayParser _formulaDisplayParser; 

        /// <summary>
        /// Wraps the generator in a ProductNameFactory so both constructors end up with the same
        /// factory-based setup.
        /// </summary>
        public PaintDatabasedao803(IProductNameGenerator productNameGenerator) : this(new ProductNameFactory(productNameGenerator)) {}

		public PaintDatabasedao803(IProductNameFactory productNameFactory)
		{
		    _productNameFactory = productNameFactory;
		    _formulaDisplayParser = new FormulaDisplayParser();
		}

	    /// <summary>
	    /// Lazy per-database caches keyed by the IDatabase instance through Dictionary's default
	    /// equality. Entries are never removed, so a changed file on disk is not picked up for a
	    /// database that is already cached.
	    /// </summary>
	    private readonly Dictionary<IDatabase, XDocument> _paintDatabases = new Dictionary<IDatabase, XDocument>();
        private readonly IDictionary<IDatabase, IProductNames> _databasesToProductNames = new Dictionary<IDatabase, IProductNames>();
		/// <summary>
		/// Public delegate fields that turn a database path into a document. Replacing them changes
		/// where options.xml and delimiter.xml are read from.
		/// </summary>
		public LoadXMLFromLocationDelegate LoadXML = pathLocation => XDocument.Load(Path.Combine(pathLocation, "options.xml"));
        public Func<string, XDocument> LoadDelimitersXMLDocument = pathLocation => XDocument.Load(Path.Combine(pathLocation, "delimiter.xml"));

        /// <summary>
        /// Loads product names the first time a database is asked about. After that, the cached
        /// object is returned; the fallback builds an empty set when the database is still not
        /// present.
        /// </summary>
        public IProductNames GetProductLinesFor(IDatabase database)
        {
            if (!HasProductNames(database))
            {
                LoadProductNames(database);
            }
            if (!HasProductNames(database))
            {
                return _productNameFactory.CreateEmptyProductNames();
            }
            return _databasesToProductNames[database];
        }
       
        /// <summary>
        /// Collects every option of every MenuOption with ID "6", anywhere in the tree, as a base.
        /// Duplicates are dropped through List.Contains, so IBase equality decides what counts as
        /// the same base.
        /// </summary>
        public List<IBase> GetBasesForDatabase(IDatabase database)
        {
            var doc = GetDatabaseFor(database);

            var baseMenuNodes =
                (from m in doc.Root.Descendants(MenuOption)
                 where m.IDAttribute().Value.Equals(BaseMenuOptionID)
                 select m);

            var bases = new List<IBase>();
            foreach (var baseOption in baseMenuNodes.Elements(Option))
            {
                var baseObj = Base803.FromXML(baseOption);
                if (!bases.Contains(baseObj))
                {
                    bases.Add(baseObj);
                }
            }

            return bases;
        }

        /// <summary>
        /// Searches every "Can Size" menu in the whole document, not one product line's subtree.
        /// For the option whose value equals the can size's name, it takes that option's base menu.
        /// Each entry there is mapped back to the full base list, and entries with no match are
        /// skipped.
        /// </summary>
        public List<IBase> GetBasesForDatabaseAndCanSize(IDatabase database, ICanSize canSize)
        {
            var doc = GetDatabaseFor(database);
            var paintbases = GetBasesForDatabase(database);

            var canSizeMenus =
                (from m in doc.Root.Descendants(MenuOption)
                 where m.NameElement().Value.Equals("Can Size")
                 select m);

            var availableBases = new List<IBase>();
            foreach (var menuOption in canSizeMenus)
            {
                foreach (var option in menuOption.Elements(Option))
                {
                    if (option.ValueElement().Value.Equals(canSize.Name))
                    {
                        foreach (var baseOption in option.MenuOptionElement().Elements(Option))
                        {
                            var associatedBase = GetMatchingBase(baseOption, paintbases);
                            if(associatedBase != null && !availableBases.Contains(associatedBase)) availableBases.Add(associatedBase);
                        }
                    }
                }
            }
            return availableBases;
        }

        /// <summary>
        /// A base matches only when both its Name equals the entry's value and its DisplayName
        /// equals the entry's retail name. Find returns null when nothing matches.
        /// </summary>
        private IBase GetMatchingBase(XElement baseOptionElement, List<IBase> allBases)
        {
            var baseName = baseOptionElement.ValueElement().Value;
            var baseDisplayName = baseOptionElement.RetailNameElement().Value;

            return allBases.Find(b => b.Name.Equals(baseName) && b.DisplayName.Equals(baseDisplayName));
        }

        /// <summary>
        /// Narrows to the subtree reached by following the selections, then gathers bases from
        /// every can size option beneath it. No can size is filtered out. An empty or null
        /// selection list gives an empty result instead of all bases.
        /// </summary>
        public List<IBase> GetBasesFor(IDatabase database, IList<string> selections)
        {
            if (selections == null || selections.Count < 1) return new List<IBase>();

            var allBases = GetBasesForDatabase(database);
            var doc = GetDatabaseFor(database);
            var lastNode = GetLastMatchingMenuOptionNode(selections, doc);

            var availableBases = new List<IBase>();
            var canSizeMenus = GetAllCanSizeMenuOptionNodes(lastNode);
            foreach (var menuOption in canSizeMenus)
            {
                foreach (var option in menuOption.Elements(Option))
                {
                    foreach (var baseOption in option.MenuOptionElement().Elements(Option))
                    {
                        var b = GetMatchingBase(baseOption, allBases);
                        if (b != null && !availableBases.Contains(b)) availableBases.Add(b);
                    }
                }
            }

            return availableBases;
        }

        /// <summary>
        /// Uses Descendants, so it finds "Can Size" menus at any depth below the given element,
        /// whether that element is an Option or a MenuOption.
        /// </summary>
        private static IEnumerable<XElement> GetAllCanSizeMenuOptionNodes(XElement element)
	    {
	        var canSizeMenus =
	            from m in element.Descendants(MenuOption)
	            where m.NameElement().Value.Equals("Can Size")
	            select m;
            return canSizeMenus;
	    }

	    /// <summary>
	    /// Converts a product name into its selection path through the product-name mapping. An
	    /// unknown name therefore leads to an empty path and an empty base list.
	    /// </summary>
	    public List<IBase> GetBasesForDatabaseAndProductLine(IDatabase database, String targetProductLine)
	    {
	        var selections = GetSelectionsForProductName(database, targetProductLine);
            return GetBasesFor(database, selections);
	    }

	    public List<IBase> GetBasesFor(IDatabase database, String productLine, ICanSize canSize)
	    {
	        var selections = GetSelectionsForProductName(database, productLine);
            return GetBasesFor(database, selections, canSize);
	    }

        /// <summary>
        /// Returns the position of the first TAG category, such as "Product Line". If there is
        /// none, it returns the last position, which is -1 when there are no categories at all.
        /// </summary>
        private int GetProductLineIndex(IDatabase database)
        {
            var categories = GetOptionCategoriesForDatabase(database);
            for (int i = 0; i < categories.Count; i++)
            {
                if (categories[i].Type == ECategoryType.TAG) 
                    return i;
            }
            return categories.Count - 1;
        }

        /// <summary>
        /// The range check covers the -1 case and selection lists shorter than the category list.
        /// Example: with categories Brand, Product Line, Sheen and selections ["A"], the index is
        /// 1, so the result is string.Empty.
        /// </summary>
        public string GetProductLineSelectionFromSelections(IDatabase database, IList<string> selections)
        {
            var index = GetProductLineIndex(database);
            if (index >= 0 && index < selections.Count)
            {
                return selections[index];
            }
            return string.Empty;
        }

        /// <summary>
        /// Looks up the product-line menus (ID "4") and takes the AutoIlluminant child of the first
        /// option whose value equals the given selection.
        /// </summary>
        public String GetAutoIlluminantFor(IDatabase database, String lastProductSelection)
        {
            var doc = GetDatabaseFor(database);
            var productLineMenuElements =
                from m in doc.Root.Descendants(MenuOption)
                where m.IDAttribute().Value.Equals(ProductLineMenuOptionID)
                select m;

            var optionElement = FindMatchingElement(productLineMenuElements, lastProductSelection);
            if (optionElement != null)
            {
                return optionElement.GetChildValue("AutoIlluminant");
            }

            // Throws ApplicationException instead of returning a default when no product-line
            // option has that value.
            throw new ApplicationException("Could not find a default illuminant for Product Line:  " + lastProductSelection);
        }

	    /// <summary>
	    /// Same as the overload without a can size, but within the narrowed subtree it keeps only
	    /// can size options whose value equals canSize.Name.
	    /// </summary>
	    public List<IBase> GetBasesFor(IDatabase database, IList<string> selections, ICanSize canSize)
	    {
	        if (selections == null || selections.Count < 1) return new List<IBase>();

            var allBases = GetBasesForDatabase(database);
            var doc = GetDatabaseFor(database);
            var lastNode = GetLastMatchingMenuOptionNode(selections, doc);

            var availableBases = new List<IBase>();
            var canSizeMenus = GetAllCanSizeMenuOptionNodes(lastNode);
            foreach (var menuOption in canSizeMenus)
            {
                foreach (var option in menuOption.Elements(Option))
                {
                    if (option.ValueElement().Value.Equals(canSize.Name))
                    {
                        foreach (var baseOption in option.MenuOptionElement().Elements(Option))
                        {
                            var b = GetMatchingBase(baseOption, allBases);
                            if(b != null && !availableBases.Contains(b)) availableBases.Add(b);
                        }
                    }
                }
            }

            return availableBases;
        }

        public List<IBase> GetBasesForColorantFile(IDatabase database, String colorantFile)
        {
            throw new NotSupportedException("Colorant Files are not supported in 803 databases");
        }

        /// <summary>
        /// Builds categories from MenuOption elements in document order and stops at the first one
        /// named "Can Size". Menus after that point, including nested ones, never become
        /// categories. A name seen before is skipped, so the first menu with that name supplies the
        /// options.
        /// </summary>
        public List<Category> GetOptionCategoriesForDatabase(IDatabase database)
        {
            var doc = GetDatabaseFor(database);
            var menuNodes = from m in doc.Root.Descendants(MenuOption) select m;
            var ret = new List<Category>();
            int i = 0;
            foreach (var menu in menuNodes)
            {
                var name = menu.GetChildValue("Name");
                if (name.Equals("Can Size")) //finally reached the stop sign
                {
                    break;
                }
                var optionsForMenu = new List<Option>();
                foreach (var optionElement in menu.Elements(Option))
                {
                    var displayedValue = optionElement.GetChildValue(Value);
                    optionsForMenu.Add(new Option(displayedValue, displayedValue));
                }

                // The type depends on position. "Product Line" is always TAG and uses no slot.
                // Other names take types 0, 1 and 2 in order, and every later one gets TAG,
                // because i stays at 3. Example: Brand, Product Line, Sheen, Finish, Texture give
                // 0, TAG, 1, 2, TAG.
                if (!ret.Exists(c => c.Name.Equals(name)))
                {
                    ECategoryType type;
                    if (name.Equals(ProductLineMenuOptionName))
                    {
                        type = ECategoryType.TAG;
                    }
                    else if (i < 3)
                    {
                        type = (ECategoryType) i;
                        i++;
                    }
                    else if (i == 3)
                    {
                        type = ECategoryType.TAG;
                    }
                    else
                    {
                        throw new NotImplementedException("Not sure what to do with Category Type");
                    }
                    ret.Add(new Category(name, type, optionsForMenu));
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the options of the category that follows the given selections. With no
        /// selections, it returns the first category's options.
        /// </summary>
        public List<Option> GetFilteredOptionsForCategory(IDatabase database, List<string> selections)
        {
            var doc = GetDatabaseFor(database);
            var categories = GetOptionCategoriesForDatabase(database);
            if (selections.Count < 1) return categories[0].Options;

            var currentNode = GetPaintDatabaseNode(doc, database);
            // Follows each selection down one level: it matches the selection against the option
            // values under the current node's menu, and the matched Option becomes the next
            // current node.
            for (int i = 0; i < selections.Count; i++)
            {
                var currentSelection = selections[i];
                var foundOptionElement =
                    (from p in
                         currentNode.MenuOptionElement().Elements(Option)
                     where (string) p.Element(Value) == currentSelection
                     select p);

                // When a selection matches nothing, it falls back to the options found at the
                // remaining depth under every branch. Example: three selections with a miss at i =
                // 1 search two levels below the current menus.
                if (!foundOptionElement.Any())
                {
                    return GetAllUnfilteredOptions(currentNode.Elements(MenuOption), selections.Count - i);
                }
                currentNode = foundOptionElement.First();
            }

            var options = new List<Option>();
            // Every selection matched, so the options come from the menus directly under the last
            // matched Option.
            foreach (var menuOption in currentNode.Elements(MenuOption))
            {
                foreach (var optionNode in menuOption.Elements(Option))
                {
                    var idAttribute = menuOption.Attribute("ID");
                    string displayedValue;
                    // Base menus (ID "6") show the retail name, while all other menus show the
                    // "value" child. Options from a base menu therefore do not use the same text
                    // as GetOptionCategoriesForDatabase uses for other menus.
                    if (idAttribute != null && idAttribute.Value.Equals(BaseMenuOptionID))
                    {
                        displayedValue = optionNode.RetailNameElement().Value;
                    }
                    else
                    {
                        displayedValue = optionNode.GetChildValue(Value);
                    }
                    options.Add(new Option(displayedValue, displayedValue));
                }
            }
            return options;
        }

	    /// <summary>
	    /// Each pass steps from a set of menus to every menu nested under any of their options,
	    /// across all branches. After depthOfDesiredOptions passes, the options there are merged
	    /// and duplicates are removed through Option equality.
	    /// </summary>
	    private static List<Option> GetAllUnfilteredOptions(IEnumerable<XElement> menuOptionNodes, int depthOfDesiredOptions)
	    {
	        var retList = new List<Option>();

	        for (int i = 0; i < depthOfDesiredOptions; i++)
	        {
	            menuOptionNodes = GetMenuOptionNodesForAllOptions(menuOptionNodes);
	        }

	        foreach (var menuOptionNode in menuOptionNodes)
	        {
                foreach (var optionNode in menuOptionNode.Elements(Option))
                {
                    var displayedValue = optionNode.GetChildValue(Value);
                    var option = new Option(displayedValue, displayedValue);
                    if (!retList.Contains(option))
                    {
                        retList.Add(option);
                    }
                }
	        }

	        return retList;
	    }

	    private static IEnumerable<XElement> GetMenuOptionNodesForAllOptions(IEnumerable<XElement> menuOptions)
	    {
	        return menuOptions.Elements(Option).Elements(MenuOption);
	    }

	    /// <summary>
	    /// Follows the selections as far as they match. It returns the deepest matched Option, or,
	    /// on a miss, the MenuOption where the miss happened. The first selection is checked
	    /// against the top menu under PaintDatabase.
	    /// </summary>
	    private static XElement GetLastMatchingMenuOptionNode(IList<string> selections, XDocument doc)
	    {
	        var foundOptionElement =
	            (from p in
	                 doc.Root.Element("PaintDatabase").MenuOptionElement().Elements(Option)
	             where (string) p.Element(Value) == selections[0]
	             select p);

            // When the first selection is unknown, the whole top menu is returned, so callers
            // search the entire tree.
            if (!foundOptionElement.Any())
            {
                return doc.Root.PaintDatabaseElement().MenuOptionElement();
            }
            var targetMenu = foundOptionElement.First();

	        for (int i = 1; i < selections.Count; i++)
	        {
	            var targetSelection = selections[i];

                // An empty selection ends the walk, and the later selections are ignored.
                if (StringUtils.IsEmpty(targetSelection)) break;

                // An Option with no child menu keeps the walk where it is. The remaining
                // selections are then checked in turn against no menu and have no effect.
                if (targetMenu.Element(MenuOption) != null)
                {
                    foundOptionElement =
                        (from p in
                             targetMenu.MenuOptionElement().Elements(Option)
                         where (string) p.Element(Value) == targetSelection
                         select p);

                    if (!foundOptionElement.Any())
                    {
                        return targetMenu.MenuOptionElement();
                    }
                    targetMenu = foundOptionElement.First();
                }
	        }

	        return targetMenu;
	    }

	    /// <summary>
	    /// Returns product-specific can sizes only when the walk ends on an Option whose child menu
	    /// is "Can Size". In every other case it falls back to the database-wide list.
	    /// </summary>
	    public List<ICanSize> GetCanSizesFor(IDatabase database, IList<string> selections)
	    {
	        if (selections == null || selections.Count < 1) return GetCanSizesFor(database);

	        var doc = GetDatabaseFor(database);
            var lastNode = GetLastMatchingMenuOptionNode(selections, doc);
            if (lastNode.Element(MenuOption) != null &&
                lastNode.Element(MenuOption).NameElement().Value.Equals("Can Size"))
            {
                return GetCanSizesForCanSizeMenuOption(lastNode);
            }

            return GetCanSizesFor(database);
	    }

        /// <summary>
        /// Reads can sizes from the MenuOption children of the given node, with no de-duplication.
        /// The 1-based index records document order.
        /// </summary>
        private static List<ICanSize> GetCanSizesForCanSizeMenuOption(XElement menuNode)
        {
            var canSizes = new List<ICanSize>();
            var index = 0;

            foreach (var menu in menuNode.Elements(MenuOption))
            {
                foreach (var option in menu.Elements(Option))
                {
                    var canName = option.GetChildValue(Value);
                    var volume = option.ChildFloatEnglish("Volume");
                    canSizes.Add(new CanSize(canName, canName, volume, ++index));
                }
            }
            return canSizes;
        }

	    /// <summary>
	    /// Gathers can sizes from every "Can Size" menu under every "Product Line" menu. A name
	    /// already seen is skipped, so its first Volume wins and the index only advances for new
	    /// names. Example: 1 gal and 5 gal under one line and 1 gal again under another give
	    /// indexes 1 and 2.
	    /// </summary>
	    public List<ICanSize> GetCanSizesFor(IDatabase database)
        {
	        var doc = GetDatabaseFor(database);
            var menus = (from p in doc.Root.Descendants(MenuOption) where p.NameElement().Value == ProductLineMenuOptionName select p);
            
            var canSizes = new List<ICanSize>();
            if (!menus.Any()) return canSizes;

            var index = 0;
            foreach (var menu in menus)
            {
                var canSizeMenuElements = (from p in menu.Descendants(MenuOption) where p.NameElement().Value == "Can Size" select p);

                foreach (var canSizeMenuElement in canSizeMenuElements)
                {

                    foreach (var option in canSizeMenuElement.Elements(Option))
                    {
                        var canName = option.GetChildValue(Value);
                        if (!canSizes.Any(c => c.Name.Equals(canName)))
                        {
                            var volume = option.ChildFloatEnglish("Volume");
                            canSizes.Add(new CanSize(canName, canName, volume, ++index));
                        }
                    }
                }
            }

            return canSizes;
	    }
        public String GetColorantFileFor(IDatabase database, String productName)
        {
            return "";
        }

        public String GetColorantFileFor(IDatabase database, List<String> selections)
        {
            return "";
        }

        public bool IsGlossDataAvailableFor(IDatabase database, List<string> selections)
        {
            return false;
        }

        public string GetSheenSelectionFor(IDatabase database, List<string> selections, double measuredGloss)
        {
            return "";
        }

        /// <summary>
        /// delimiter.xml is loaded again on each call because GetDelimitersFor does not cache. The
        /// result combines four delimiter units and the termination string with the database's
        /// path, part and version.
        /// </summary>
        public IDelimiters GetDelimiters(IDatabase database)
        {
            var doc = GetDelimitersFor(database);
            var major = DeliminterUnitFromXML(doc, "Major");
            var minor = DeliminterUnitFromXML(doc, "Minor");
            var subMinor = DeliminterUnitFromXML(doc, "SubMinor");
            var subSubMinor = DeliminterUnitFromXML(doc, "SubSubMinor");
            var termination = doc.Root.GetChildValue("TerminationString");
            return new Delimiters(major, minor, subMinor, subSubMinor, database.Path, termination, database.Part, database.Version);
        }


        /// <summary>
        /// Reads the Title, prefix and suffix children and the "unit" child (parsed by
        /// ChildFloatEnglish) of the named root child. A missing element is logged as a warning
        /// before the children are read.
        /// </summary>
        public static DelimiterUnit DeliminterUnitFromXML(XDocument doc, String elementName)
        {
            var element = doc.Root.Element(elementName);

            if(element == null)
                Log.Warn("Delimiters file doesn't seem to be valid couldn't find " + elementName);
            return new DelimiterUnit(
                element.GetChildValue("Title"),
                element.ChildFloatEnglish("unit"),
                element.GetChildValue("prefix"),
                element.GetChildValue("suffix"));
        }


        public IPaintDatabase GetPaintDatabase(IDatabase database)
	    {
            throw new NotSupportedException();
	    }

	    public IBaseBarcodeReader GetBaseBarcodeReader(IDatabase database, string selectedBarCodeSet)
	    {
	        return new NullBaseBarcodeReader();
	    }

	    /// <summary>
	    /// Uses the same lazy load as GetProductLinesFor. It returns an empty string only when no
	    /// mapping is cached for the database.
	    /// </summary>
	    public string GetProductNameForSelections(IDatabase database, IList<string> selections)
        {
            if (!HasProductNames(database))
            {
                LoadProductNames(database);
            }
            if (!HasProductNames(database))
            {
                return "";
            }
            return _databasesToProductNames[database].GetProductNameFor(selections);
        }

        /// <summary>
        /// Maps a product name to its per-category selection path, which the overloads taking a
        /// product line then feed into the selection-based queries.
        /// </summary>
        public IList<string> GetSelectionsForProductName(IDatabase database, string productName)
        {
            if (!HasProductNames(database))
            {
                LoadProductNames(database);
            }
            if (!HasProductNames(database))
            {
                return new List<string>();
            }
            return _databasesToProductNames[database].GetSelectionsForProductName(productName);
        }

	    /// <summary>
	    /// Returns the database-wide list in document order, with the same index numbering as
	    /// GetCanSizesFor(database).
	    /// </summary>
	    public List<ICanSize> GetUnsortedCanSizesFor(IDatabase database)
	    {
	        return GetCanSizesFor(database);
	    }

        public List<IColorant> GetColorantsForDatabase(IDatabase database)
        {
            return _formulaDisplayParser.GetColorantsFromFile(database);
        }

	    /// <summary>
	    /// Unlike the selection overload, an unknown product line gives an empty list here instead
	    /// of the database-wide can sizes.
	    /// </summary>
	    public List<ICanSize> GetCanSizesFor(IDatabase database, string productLine)
	    {
	        var plSelections = GetSelectionsForProductName(database, productLine);
            if (plSelections == null || plSelections.Count == 0) return new List<ICanSize>();
	        return GetCanSizesFor(database, plSelections);
	    }

        private bool HasProductNames(IDatabase database)
        {
            return _databasesToProductNames.ContainsKey(database);
        }

        /// <summary>
        /// Dictionary.Add is safe here because every caller checks HasProductNames first. Whatever
        /// the factory returns is cached and is not loaded again.
        /// </summary>
        private void LoadProductNames(IDatabase database)
        {
            _databasesToProductNames.Add(database, _productNameFactory.LoadProductNames(database));
        }

	    /// <summary>
	    /// The first call for a database loads its options.xml through LoadXML and caches it. Every
	    /// later call returns the same XDocument.
	    /// </summary>
	    private XDocument GetDatabaseFor(IDatabase database)
	    {
	        XDocument paintbase;
	        if (_paintDatabases.TryGetValue(database, out paintbase))
	        {
	            return paintbase;
	        }

	        paintbase = LoadXML(database.Path);
	        _paintDatabases[database] = paintbase;
	        return paintbase;
	    }

	    private XDocument GetDelimitersFor(IDatabase database)
	    {
	        return LoadDelimitersXMLDocument(database.Path);	        
	    }

        /// <summary>
        /// Flattens the options of all given menus and returns the first whose "value" child equals
        /// the product line, or null when none does.
        /// </summary>
        private static XElement FindMatchingElement(IEnumerable<XElement> productLineElements, string productLine)
        {
            return productLineElements.SelectMany(productLineElement => productLineElement.Elements(Option)).FirstOrDefault(optionElement => optionElement.GetChildValue(Value).Equals(productLine));
        }

	    /// <summary>
	    /// These getters read fields of the root's SourceData element from the cached options.xml.
	    /// </summary>
	    public String GetVelocisNameForDatabase(IDatabase database)
	    {
	        var doc = GetDatabaseFor(database);
            return doc.Root.Element(SourceData).GetChildValue("VelocisName");
	    }

	    public double GetShotSizeForDatabase(IDatabase database)
	    {
	        var doc = GetDatabaseFor(database);
	        return doc.Root.Element(SourceData).ChildDouble("ShotSize");
	    }

        public String GetPartNumberForDatabase(IDatabase database)
	    {
            var doc = GetDatabaseFor(database);
            return doc.Root.Element(SourceData).GetChildValue("PartNumber");
	    }

	    public string GetSortCriteriaForDatabase(IDatabase database)
        {
            var doc = GetDatabaseFor(database);
            return doc.Root.Element(SourceData).GetChildValue("SortCriteria");
        }

	    /// <summary>
	    /// Throws ApplicationException naming the database part when the document has no root or no
	    /// PaintDatabase element. GetFilteredOptionsForCategory uses it as the starting node.
	    /// </summary>
	    private static XElement GetPaintDatabaseNode(XDocument doc, IDatabase database)
	    {
	        var docRoot = doc.Root;
            if (docRoot == null) throw new ApplicationException(String.Format("803 Database {0} does not contain a valid options.xml file", database.Part)); 

	        var databaseRoot = docRoot.Element("PaintDatabase");
	        if (databaseRoot == null) throw new ApplicationException(String.Format("803 Database {0} does not contain a valid options.xml file", database.Part));

	        return databaseRoot;
	    }
	}
}
