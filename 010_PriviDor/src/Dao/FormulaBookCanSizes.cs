/*
 * Extension on IDatabase: a new CanSizeIniFactory builds the database's can-size reader, and that
 * reader's Cans list is returned as is.
 */
using System.Collections.Generic;
using SoldaTix;
using SoldaTix.CanSizes;

namespace PriviDor.Dao
{
    public static class FormulaBookCanSizes
    {
        public static IList<ICanSize> GetCansizesForDatabase(this IDatabase instance)
        {
            ICanSizeINI iniReader = new CanSizeIniFactory().CreateCanSizeIni(instance);
            return iniReader.Cans;
        }
    }
}
