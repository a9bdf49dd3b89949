/*
 * Answers product-name questions with SQL over PRODUCTLINES, FORMULAS and FORMULABOOK. The listing
 * and counting queries use inner joins, so they only consider product lines used by a formula that
 * belongs to a formula book. Each call asks the injected database for a new connection for the
 * stored application type, opens it, runs one command and disposes it; no state is kept between
 * calls. ProductNamesSqlFactory returns this class for schema 1 or ProductNamesSqlSchema2 for
 * schema 2, both as IProductNames.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using SoldaTix;
using SoldaTix.ProductNames;

namespace WombatDao.MatchRite
{
	internal class ProductNamesSQL : IProductNames
	{
		private readonly IDatabase _database;
		private readonly EApplicationType _applicationType;

		public ProductNamesSQL(IDatabase database, EApplicationType applicationType)
		{
			_database = database;
			_applicationType = applicationType;
		}

		/// <summary>
		/// Looks up a product name from up to four option selections, adding one Option condition
		/// per selection in order. With no selections it returns "" without a query. With two, the
		/// WHERE clause tests Option1 and Option2; a fifth or later selection adds no condition.
		/// The first column of the first row is returned, or null when no row comes back.
		/// </summary>
		public string GetProductNameFor(IList<string> optionSelections)
		{
			if (optionSelections.Count == 0)
			{
				return "";
			}
			var sb = new StringBuilder();
			sb.Append("Select ProductName from ProductLines ");
			sb.Append("FORMULABOOK INNER JOIN ");
			sb.Append("FORMULAS ON FORMULABOOK.FormulaBookId = FORMULAS.FormulaBookId INNER JOIN ");
			sb.Append("PRODUCTLINES ON FORMULAS.ProductLineId = PRODUCTLINES.ProductLineId ");
			sb.Append("Where  FORMULABOOK.FormulaBookId = @fbid ");
			sb.Append("And Option1 = @option1 ");
			if (optionSelections.Count >= 2)
			{
				sb.Append("And Option2 = @option2 ");
			}
			if (optionSelections.Count >= 3)
			{
				sb.Append("And Option3 = @option3 ");
			}
			if (optionSelections.Count >= 4)
			{
				sb.Append("And Option4 = @option4 ");
			}

			using (var conn = _database.CreateNewSqlConnection(_applicationType))
			{
				conn.Open();
				using (var sqlCommand = new System.Data.SqlClient.SqlCommand(sb.ToString(), conn))
				{
					return (string)sqlCommand.ExecuteScalar();
				}
			}
		}

		/// <summary>
		/// Returns the options of the first distinct Option1 to Option4 combination read for the
		/// product name: Option1 always, then Option2 to Option4 only when they are not NULL. For a
		/// row ("A", "B", NULL, NULL) the result is ["A", "B"]; further rows are not read.
		/// </summary>
		public IList<string> GetSelectionsForProductName(string productName)
		{
			var options = new List<string>();

			using (var conn = _database.CreateNewSqlConnection(_applicationType))
			{
				conn.Open();

				using (var sqlCommand = new System.Data.SqlClient.SqlCommand(
					"SELECT DISTINCT PRODUCTLINES.Option1, PRODUCTLINES.Option2, PRODUCTLINES.Option3, PRODUCTLINES.Option4 " +
					"FROM            FORMULABOOK INNER JOIN FORMULAS ON FORMULABOOK.FormulaBookId = FORMULAS.FormulaBookId INNER JOIN PRODUCTLINES ON FORMULAS.ProductLineId = PRODUCTLINES.ProductLineId WHERE  (PRODUCTLINES.ProductName = @productName)", conn))
				{
					sqlCommand.Parameters.AddWithValue("productName", productName);
					using (SqlDataReader reader = sqlCommand.ExecuteReader())
					{
						reader.Read();
						options.Add(reader.GetString(0));
						if (!reader.IsDBNull(1))
						{
							options.Add(reader.GetString(1));
						}
						if (!reader.IsDBNull(2))
						{
							options.Add(reader.GetString(2));
						}
						if (!reader.IsDBNull(3))
						{
							options.Add(reader.GetString(3));
						}
					}
				}
			}
			return options;
		}

		/// <summary>
		/// Counts distinct product names among product lines that have a formula in a formula book.
		/// Each read of the property runs the query on a new connection.
		/// </summary>
		public int NumberProductNames
		{
			get
			{
				using (var conn = _database.CreateNewSqlConnection(_applicationType))
				{
					conn.Open();

					const string cmd = "SELECT        COUNT(DISTINCT PRODUCTLINES.ProductName) AS NumberOfProducts " +
					                   "FROM            PRODUCTLINES INNER JOIN " +
					                   "FORMULAS ON PRODUCTLINES.ProductLineId = FORMULAS.ProductLineId INNER JOIN " +
					                   "FORMULABOOK ON FORMULAS.FormulaBookId = FORMULABOOK.FormulaBookId ";
					using (var sqlCommand = new System.Data.SqlClient.SqlCommand(cmd, conn))
					{
						return (int)sqlCommand.ExecuteScalar();
					}
				}
			}
		}

		/// <summary>
		/// Lists the same distinct names sorted by ProductName, allowing 90 seconds for the query.
		/// Returns them as a read-only wrapper, so callers cannot change the list.
		/// </summary>
		public IList<string> GetAllProductNames()
		{
			var allProductNames = new List<string>();
			using (var conn = _database.CreateNewSqlConnection(_applicationType))
			{
				conn.Open();
				const string cmd = "SELECT DISTINCT PRODUCTLINES.ProductName " +
				                   "FROM            PRODUCTLINES INNER JOIN " +
				                   "FORMULAS ON PRODUCTLINES.ProductLineId = FORMULAS.ProductLineId INNER JOIN " +
				                   "FORMULABOOK ON FORMULAS.FormulaBookId = FORMULABOOK.FormulaBookId " +
				                   "ORDER BY PRODUCTLINES.ProductName ";
				using (var sqlCommand = new SqlCommand(cmd, conn))
				{
					sqlCommand.CommandType = CommandType.Text;
					sqlCommand.CommandTimeout = 90;
					using (SqlDataReader reader = sqlCommand.ExecuteReader())
					{
						while (reader.Read())
						{
							allProductNames.Add(reader.GetString(0));
						}
					}
				}
			}
			return allProductNames.AsReadOnly();
		}
	}

	/// <summary>
	/// Both methods are virtual, so a subclass can return other IProductNames implementations for
	/// either schema.
	/// </summary>
	public class ProductNamesSqlFactory
	{
		public virtual IProductNames CreateProductNamesSchema1(IDatabase database, EApplicationType applicationType)
		{
			return new ProductNamesSQL(database, applicationType);
		}

		public virtual IProductNames CreateProductNamesSchema2(IDatabase database, EApplicationType applicationType)
		{
			return new ProductNamesSqlSchema2(database, applicationType);
		}
	}
}
