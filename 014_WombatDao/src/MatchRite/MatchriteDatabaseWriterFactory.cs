/*
 * Creates the version 1 and version 2 formula writers, FormulaSqlAdder and
 * FormulaSqlAdderVersion2, each bound to the given connection string. It also returns four SQL
 * script strings stored in the project's resources. The second version-2 overload also passes on
 * callbacks for save progress percent and busy text.
 */
using SoldaTix;
using SoldaTix.Utility;

namespace WombatDao.MatchRite
{
	public class MatchriteDatabaseWriterFactory
	{
		public IFormulaSqlAdder CreateVersion1DatabaseWriter(string connectionString)
		{
			return new FormulaSqlAdder(connectionString);
		}

        public IFormulaSqlAdderSchema2 CreateVersion2DatabaseWriter(string connectionString)
        {
            return new FormulaSqlAdderVersion2(connectionString);
        }

		public string GetCreateSqlDatabaseVersion1Script()
		{
			return Properties.Resources.CreateSql;
		}

		public string GetCreateSqlDatabaseVersion2Script()
		{
			return Properties.Resources.CreateSql2;
		}

        public string GetCreateMatchriteSqlDatabaseScript()
        {
            return Properties.Resources.CreateMatchriteSqlDatabase;
        }

		public string GetDropTablesSqlScript()
		{
			return Properties.Resources.DropTablesSql;
		}

        public IFormulaSqlAdderSchema2 CreateVersion2DatabaseWriter(string connectionString, GenericEventWithIntHandler onSaveProgressPercentChanged, GenericEventWithStringHandler onBusyTextChanged)
        {
            return new FormulaSqlAdderVersion2(connectionString, onSaveProgressPercentChanged, onBusyTextChanged);
        }
	}
}
