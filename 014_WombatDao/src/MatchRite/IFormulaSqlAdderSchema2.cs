/*
 * Schema-2 counterpart of IFormulaSqlAdder. AddDatabase returns an int, and no other member takes
 * a database id. Can size, delimiter and UPC calls therefore take their target from the
 * implementation's own state, which ResetDatabaseIDs addresses by name.
 */
using System.Collections.Generic;
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.ProductNames;
using WombatDao.ProductNames;
using PriviDor.Dao;

namespace WombatDao.MatchRite
{
    public interface IFormulaSqlAdderSchema2
    {
        int AddDatabase(IDatabase database);

        bool AddFormulas(IMatchriteDatabaseConverterData matchriteDatabaseConverterData, 
            IProductNamesCollector productOptions, IDatabase databaseToAdd);

        /// <summary>
        /// defaultCanSizeIndex is a position within the cansizes list.
        /// </summary>
        void AddCansizes(List<ICanSize> cansizes, int defaultCanSizeIndex);

        void AddDelimitersToDatabase(FormulaDisplaySettings delimiterSettings);

        void AddFormulas(IList<IColorItem> colorItems,
            IDictionary<IColorItem, IList<Formula>> allFormulas,
            List<SoldaTix.ProductOptions.ProductOptions> productOptions,
            IProductNames productNames, IDatabase database, int totalFormulasToAdd = 0);

        void ResetDatabaseIDs();
        /// <summary>
        /// Returns an int set id, which AddUPCValuesFromBaseBarcodesXml takes as setId.
        /// </summary>
        int AddUPCSet( string setName, bool isDefault );
        void AddUPCValuesFromBaseBarcodesXml( int setId, IDatabase database );
        void AddUPCs(IMatchriteDatabaseConverterData matchriteDatabaseConverterData);
    }
}
