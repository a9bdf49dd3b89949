using System.Collections.Generic;
using SoldaTix;
using SoldaTix.Paint;

namespace PriviDor.Dao
{
    /// <summary>
    /// Reads the menu selections of a Garrovia formula book together with the base each formula
    /// uses.
    /// </summary>
    public class MenuBaseSelectionsFactory
    {
        /// <summary>
        /// One entry per distinct menu options + base, in book order; bases are numbered in the
        /// order they first appear. Throws GarroviaDbException when the book does not open.
        /// </summary>
        public virtual IList<MenuBaseSelections> LoadFormulaBookMenuSelections(IDatabase database)
        {
            var selections = new List<MenuBaseSelections>();
            var baseNames = new List<string>();
            using (var formBook = new MRFormBook())
            {
                WombatConstants.IsGarroviaBusy = true;
                try
                {
                    var openRC = formBook.OpenDataBase(database.Path);
                    if (openRC != 0)
                    {
                        throw new GarroviaDbException("Could not open " + database.Name, openRC);
                    }
                    using (var colors = new vectorfbname())
                    {
                        formBook.GetColorsNames(colors);
                        foreach (var color in colors)
                        {
                            foreach (var formulaData in color.getFormulaData())
                            {
                                var options = FormulaBookProductLineParser.GetProductOptions(formulaData.getProductLine());
                                var baseName = formulaData.getBase();
                                if (!baseNames.Contains(baseName))
                                {
                                    baseNames.Add(baseName);
                                }
                                var selection = new MenuBaseSelections(Option(options, 0), Option(options, 1), Option(options, 2),
                                                                       new Base(baseName, baseName, baseNames.IndexOf(baseName)));
                                if (!selections.Contains(selection))
                                {
                                    selections.Add(selection);
                                }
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
            return selections;
        }

        private static string Option(IList<string> options, int index)
        {
            // An empty option counts as absent, as in the menu selections of the DAO.
            return options.Count > index && !string.IsNullOrEmpty(options[index]) ? options[index] : null;
        }
    }
}
