/*
 * Answers product-name lookups for a schema 2 formula book by querying its PRODUCTLINES table
 * directly, opening and disposing a new SQL connection for every call from the injected database
 * and application type. GetProductNameFor turns up to four option selections into a parameterised
 * WHERE clause and returns one matching name; GetSelectionsForProductName goes the other way, from
 * a name to its options. GetAllProductNames lists the distinct names, and NumberProductNames
 * counts them. Apart from the two constructor values, nothing is kept between calls.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using SoldaTix;
using SoldaTix.ProductNames;

namespace WombatDao.MatchRite
{
    /// <summary>
    /// Product names of a schema 2 database, read from its own PRODUCTLINES table, where each
    /// product line holds up to four option selections and the product name they make.
    /// </summary>
    internal class ProductNamesSqlSchema2 : IProductNames
    {
        /// <summary>
        /// Only a source of connections; each query opens its own and disposes it before returning,
        /// so no connection stays open between calls.
        /// </summary>
        private readonly IDatabase _database;
        private readonly EApplicationType _applicationType;

        public ProductNamesSqlSchema2(IDatabase database, EApplicationType applicationType)
        {
            _database = database;
            _applicationType = applicationType;
        }

        /// <summary>
        /// Returns "" for no selections or when no product line has them; at most four
        /// selections are used.
        /// </summary>
        public string GetProductNameFor(IList<string> optionSelections)
        {
            if (optionSelections.Count == 0)
            {
                return "";
            }
            using (var conn = _database.CreateNewSqlConnection(_applicationType))
            {
                conn.Open();
                using (var command = new SqlCommand { Connection = conn })
                {
                    // Option1 is always filtered. Each later selection adds an AND term with a
                    // numbered parameter, and selections past the fourth are dropped. For A, B, C
                    // the text ends "Option1 = @option1 AND Option2 = @option2 AND Option3 =
                    // @option3".
                    string sql = "SELECT ProductName FROM PRODUCTLINES WHERE Option1 = @option1";
                    command.Parameters.AddWithValue("@option1", optionSelections[0]);
                    for (int i = 1; i < optionSelections.Count && i < 4; i++)
                    {
                        sql += string.Format(" AND Option{0} = @option{0}", i + 1);
                        command.Parameters.AddWithValue("@option" + (i + 1), optionSelections[i]);
                    }
                    command.CommandText = sql;
                    // ExecuteScalar gives the first column of the first row, or null when no row
                    // matches. A NULL name comes back as DBNull, which also fails the cast to
                    // string, so both cases end as "".
                    return (command.ExecuteScalar() as string) ?? "";
                }
            }
        }

        /// <summary>
        /// The non-null options of the first product line with this name; empty when none has it.
        /// </summary>
        public IList<string> GetSelectionsForProductName(string productName)
        {
            var options = new List<string>();
            using (var conn = _database.CreateNewSqlConnection(_applicationType))
            {
                conn.Open();
                // ORDER BY ProductLineId makes "first" the line with the lowest id when several
                // lines share the name.
                using (var command = new SqlCommand("SELECT Option1, Option2, Option3, Option4 FROM PRODUCTLINES WHERE ProductName = @ProductName ORDER BY ProductLineId", conn))
                {
                    command.Parameters.AddWithValue("@ProductName", productName);
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // NULL option columns are skipped, not added, so later options close
                            // up. A line with only Option1 and Option3 set gives a two-item list.
                            for (int i = 0; i < 4; i++)
                            {
                                if (!reader.IsDBNull(i))
                                {
                                    options.Add(reader.GetString(i));
                                }
                            }
                        }
                    }
                }
            }
            return options;
        }

        public int NumberProductNames
        {
            // Runs the full DISTINCT query on every read, so each access costs a database round
            // trip.
            get { return GetAllProductNames().Count; }
        }

        public IList<string> GetAllProductNames()
        {
            var allProductNames = new List<string>();
            using (var conn = _database.CreateNewSqlConnection(_applicationType))
            {
                conn.Open();
                using (var command = new SqlCommand("SELECT DISTINCT ProductName FROM PRODUCTLINES ORDER BY ProductName", conn))
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        allProductNames.Add(reader.GetString(0));
                    }
                }
            }
            // Returned as a read-only wrapper, so callers cannot add or remove names.
            return allProductNames.AsReadOnly();
        }
    }
}
