/*
 * Holds an in-memory menu of a paint database that a loader fills through the Add methods and that
 * queries then read. A query first turns its selections into a colorant file by matching them
 * against the stored option paths. It then uses that file as the key into the can-size and base
 * tables, and with no match it falls through to null or an empty list. Base and can lists are
 * merged across entries with duplicates dropped, keeping the first seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoldaTix.CanSizes;
using SoldaTix.ProductOptions;

namespace SoldaTix.Paint
{
    /// <summary>
    /// The menu of a 703 paint database: option categories, the colorant file each full option
    /// path leads to, and the cans and bases each colorant file offers.
    /// </summary>
    public interface IPaintDatabase
    {
        string DatabasePartNumber { get; }
        List<CategorySelections> ProductOptions { get; }
        List<Category> GetOptionCategories();
        Category GetProductLineCategory();
        string GetColorantFileFor(IList<string> selections);
        string GetColorantFileForCategorySelections(IList<string> selections);
        List<IBase> GetBasesFor(IList<string> selections, ICanSize canSize);
        List<IBase> GetBasesForColorantFile(string colorantFile);
        List<IBase> GetAllBases();
        List<IBase> GetBasesForCanSizeAndAllProductLines(ICanSize canSize);
        List<IBase> GetBasesForProductAndAllCanSizes(IList<string> selections);
        List<ICanSize> GetCanSizesForSelections(IList<string> selections);
        List<ICanSize> GetAllCanSizes();
        List<ICanSize> GetAllCanSizesUnsorted();
        List<Option> GetFilteredOptionsForCategorySelections(List<string> selections);
    }

    /// <summary>
    /// Selections are option names (or short names), compared without regard to case, one per
    /// category in category order; empty selections are ignored. A colorant file that is not
    /// found gives null and empty lists.
    /// </summary>
    public class PaintDatabase : IPaintDatabase
    {
        /// <summary>
        /// Kept in insertion order; GetFilteredOptionsForCategorySelections indexes it by the
        /// number of selections made.
        /// </summary>
        private readonly List<Category> _categories = new List<Category>();
        /// <summary>
        /// A list of pairs rather than a dictionary, so one path can appear more than once and
        /// lookups scan in insertion order, the first match winning.
        /// </summary>
        private readonly List<KeyValuePair<CategorySelections, string>> _colorantFilePaths = new List<KeyValuePair<CategorySelections, string>>();
        /// <summary>
        /// One can list per colorant file, with file names compared without regard to case.
        /// </summary>
        private readonly Dictionary<string, List<ICanSize>> _canSizesForColorantFile = new Dictionary<string, List<ICanSize>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Each (colorant file, can, bases) entry; entries may repeat and are merged by Distinct on
        /// read.
        /// </summary>
        private readonly List<Tuple<string, ICanSize, List<IBase>>> _basesForColorantAndCan = new List<Tuple<string, ICanSize, List<IBase>>>();

        /// <summary>
        /// The part number is the name of the database folder.
        /// </summary>
        public PaintDatabase(string name, string path, string version, string nameDatVersion)
        {
            Name = name;
            Path = path;
            Version = version;
            NameDatVersion = nameDatVersion;
            // Trailing slashes are trimmed first, so Db\P100\ and Db\P100 both give P100.
            DatabasePartNumber = string.IsNullOrEmpty(path) ? "" : System.IO.Path.GetFileName(path.TrimEnd('\\', '/'));
        }

        public string Name { get; private set; }
        public string Path { get; private set; }
        public string Version { get; private set; }
        public string NameDatVersion { get; private set; }
        public string DatabasePartNumber { get; private set; }

        public List<CategorySelections> ProductOptions
        {
            // A new list on each call, in the order the paths were added.
            get { return _colorantFilePaths.Select(p => p.Key).ToList(); }
        }

        public void AddCategory(Category category)
        {
            _categories.Add(category);
        }

        public void AddColorantFileOptionPath(CategorySelections selections, string colorantFile)
        {
            _colorantFilePaths.Add(new KeyValuePair<CategorySelections, string>(selections, colorantFile));
        }

        public void AddCanSizesForColorantFile(string colorantFile, List<ICanSize> canSizes)
        {
            // Indexer assignment: a second call for the same file (any case) replaces the earlier
            // list.
            _canSizesForColorantFile[colorantFile] = canSizes;
        }

        public void AddBasesForColorantAndCan(string colorantFile, ICanSize canSize, List<IBase> bases)
        {
            _basesForColorantAndCan.Add(Tuple.Create(colorantFile, canSize, bases));
        }

        public List<Category> GetOptionCategories()
        {
            // Returns the internal list itself, so a caller's changes to it change this database.
            return _categories;
        }

        /// <summary>
        /// The category of type ProductLine, else the last category, else null.
        /// </summary>
        public Category GetProductLineCategory()
        {
            return _categories.FirstOrDefault(c => c.Type == ECategoryType.ProductLine) ?? _categories.LastOrDefault();
        }

        public string GetColorantFileFor(IList<string> selections)
        {
            return GetColorantFileForCategorySelections(selections);
        }

        public string GetColorantFileForCategorySelections(IList<string> selections)
        {
            var wanted = CleanSelections(selections);
            foreach (var path in _colorantFilePaths)
            {
                var options = OptionsOf(path.Key);
                // Needs an exact length match: with a path Interior > Flat, selections
                // ["interior", "", "FLAT"] clean to two entries and match, but ["Interior"] alone
                // does not.
                if (options.Count == wanted.Count && StartsWith(options, wanted))
                {
                    return path.Value;
                }
            }
            return null;
        }

        public List<IBase> GetBasesFor(IList<string> selections, ICanSize canSize)
        {
            var colorantFile = GetColorantFileForCategorySelections(selections);
            // With no colorant file, SameFile is false for every entry and the list is empty.
            return Distinct(_basesForColorantAndCan.Where(b => SameFile(b.Item1, colorantFile) && SameCan(b.Item2, canSize)));
        }

        public List<IBase> GetBasesForColorantFile(string colorantFile)
        {
            return Distinct(_basesForColorantAndCan.Where(b => SameFile(b.Item1, colorantFile)));
        }

        public List<IBase> GetAllBases()
        {
            // All bases of every colorant file and can, with the first occurrence kept.
            return Distinct(_basesForColorantAndCan);
        }

        public List<IBase> GetBasesForCanSizeAndAllProductLines(ICanSize canSize)
        {
            // Ignores the colorant file, so one base list spans all product lines.
            return Distinct(_basesForColorantAndCan.Where(b => SameCan(b.Item2, canSize)));
        }

        public List<IBase> GetBasesForProductAndAllCanSizes(IList<string> selections)
        {
            return GetBasesForColorantFile(GetColorantFileForCategorySelections(selections));
        }

        public List<ICanSize> GetCanSizesForSelections(IList<string> selections)
        {
            var colorantFile = GetColorantFileForCategorySelections(selections);
            List<ICanSize> canSizes;
            if (colorantFile != null && _canSizesForColorantFile.TryGetValue(colorantFile, out canSizes))
            {
                // A copy, so callers may change it without touching the stored list.
                return canSizes.ToList();
            }
            return new List<ICanSize>();
        }

        /// <summary>
        /// Distinct can sizes of all colorant files, smallest volume first.
        /// </summary>
        public List<ICanSize> GetAllCanSizes()
        {
            return CanSize.GetAllDistinctOrderedCanSizes(GetAllCanSizesUnsorted()).ToList();
        }

        public List<ICanSize> GetAllCanSizesUnsorted()
        {
            var all = new List<ICanSize>();
            // The order comes from dictionary enumeration; the first can of each name and volume
            // is kept.
            foreach (var canSize in _canSizesForColorantFile.Values.SelectMany(c => c))
            {
                if (!all.Any(c => SameCan(c, canSize)))
                {
                    all.Add(canSize);
                }
            }
            return all;
        }

        /// <summary>
        /// The options of the category after the given selections that lead to a colorant file,
        /// in the category's order. Example: with "Interior" selected, the second category's
        /// options used by an Interior path.
        /// </summary>
        public List<Option> GetFilteredOptionsForCategorySelections(List<string> selections)
        {
            var wanted = CleanSelections(selections);
            // Once every category has a selection there is no next category to offer.
            if (wanted.Count >= _categories.Count)
            {
                return new List<Option>();
            }
            // From each path that extends the selections, takes the option just past them; for
            // example, selections ["Interior"] with paths Interior > Flat and Interior > Gloss
            // give Flat and Gloss.
            var used = _colorantFilePaths.Select(p => OptionsOf(p.Key))
                                         .Where(o => o.Count > wanted.Count && StartsWith(o, wanted))
                                         .Select(o => o[wanted.Count])
                                         .ToList();
            // Walking the category's own options keeps its order and lists each option once,
            // however many paths use it; matching relies on Option's Equals.
            return _categories[wanted.Count].Options.Where(o => used.Any(u => Equals(u, o))).ToList();
        }

        private static List<string> CleanSelections(IEnumerable<string> selections)
        {
            // Dropping empty entries shifts later ones down, so ["", "Flat"] is treated exactly
            // like ["Flat"].
            return selections == null ? new List<string>() : selections.Where(s => !string.IsNullOrEmpty(s)).ToList();
        }

        private static List<Option> OptionsOf(CategorySelections selections)
        {
            var options = new List<Option>();
            // A path holds at most four options; null slots are skipped and later options close
            // the gap.
            for (int i = 0; i < 4; i++)
            {
                var option = selections.GetOption(i);
                if (option != null)
                {
                    options.Add(option);
                }
            }
            return options;
        }

        private static bool StartsWith(IList<Option> options, IList<string> selections)
        {
            // Only the selections' length is checked, so a longer option list still counts as a
            // prefix match.
            for (int i = 0; i < selections.Count; i++)
            {
                if (i >= options.Count || !Matches(options[i], selections[i]))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool Matches(Option option, string selection)
        {
            return string.Equals(option.Name, selection, StringComparison.OrdinalIgnoreCase)
                   || string.Equals(option.ShortName, selection, StringComparison.OrdinalIgnoreCase);
        }

        private static bool SameFile(string a, string b)
        {
            // A null target file never matches, even against a null entry.
            return b != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static bool SameCan(ICanSize a, ICanSize b)
        {
            // Names compare case-sensitively; volumes go through CanSize.IsSameVolume rather than
            // ==.
            return a != null && b != null && a.Name == b.Name && CanSize.IsSameVolume(a.Volume, b.Volume);
        }

        private static List<IBase> Distinct(IEnumerable<Tuple<string, ICanSize, List<IBase>>> entries)
        {
            var bases = new List<IBase>();
            foreach (var b in entries.SelectMany(e => e.Item3))
            {
                // Bases count as the same when Name and DisplayName both match, case-sensitively;
                // the first one wins.
                if (!bases.Any(x => x.Name == b.Name && x.DisplayName == b.DisplayName))
                {
                    bases.Add(b);
                }
            }
            return bases;
        }
    }
}
