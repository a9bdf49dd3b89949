/*
 * Loads alternate base names from BASE_TBL.DAT in the given database folder, and hands the parser
 * the can sizes ordered by their Number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SoldaTix.CanSizes;

namespace WombatLegacy.Dao
{
    public class BaseTblFactory
    {
        private const string BaseTblFileName = "BASE_TBL.DAT";

        public virtual Dictionary<BaseAltNameKey, string> LoadAlternateBaseNames(string databasePath, List<ICanSize> canSizes)
        {
            // Sorting a copy keeps the caller's list in its original order. List.Sort is unstable,
            // so sizes that share a Number may come out in either order.
            var sortedBySizeNumber = new List<ICanSize>(canSizes);
            sortedBySizeNumber.Sort(delegate(ICanSize a, ICanSize b) { return a.Number.CompareTo(b.Number); });

            return new BaseTblParser(Path.Combine(databasePath, BaseTblFileName), sortedBySizeNumber).AlternateBaseNames;
        }
    }
}
