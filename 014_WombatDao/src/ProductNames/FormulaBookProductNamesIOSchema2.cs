/*
 * Reads and rewrites the PRODUCTLINES table of a version 2 formula book database, where each row
 * maps four menu options to a product name. Both methods build a SoldaTix Database from the
 * NameDat details held by the base class and open their own connection for the application type.
 * LoadFromSQL appends rows to the inherited ProductOptions list. UpdateSQLProducts writes edited
 * product names back one product at a time, matching rows on their option values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using log4net;

using SoldaTix;
using SoldaTix.Utility;
using SoldaTix.ProductOptions;


namespace WombatDao.ProductNames
{
    public class FormulaBookProductNamesIOSchema2 : FormulaBookProductNamesIO
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(FormulaBookProductNamesIOSchema2));

        /// <summary>
        /// Internal, so only code in this assembly can construct it.
        /// </summary>
        internal FormulaBookProductNamesIOSchema2(string databasePath, EApplicationType applicationType) : base(databasePath, applicationType)
        {
        }

        /// <summary>
        /// Rows arrive sorted by ProductName, and NULL columns become empty strings. Entries are
        /// appended to whatever ProductOptions already holds, and a row is skipped when an entry
        /// with the same product name is present. For example, rows (A, B) and (C, D) both named
        /// Red yield one Red entry; which one survives is not fixed, since SQL does not order rows
        /// with equal names.
        /// </summary>
        public override List<ProductOptions> LoadFromSQL()
        {
            Log.Debug("LoadFromSQL: SELECT Option1, Option2, Option3, Option4, ProductName FROM PRODUCTLINES ORDER BY ProductName");
            const string query = "SELECT Option1, Option2, Option3, Option4, ProductName FROM PRODUCTLINES ORDER BY ProductName";
            var database = new Database(NameDat.Name, NameDat.NameDatDirectory, NameDat.PartNumber, NameDat.Version);
            Log.Debug("database: " + database.Name);
            using (var connection = database.CreateNewSqlConnection(ApplicationType))
            {
                connection.Open();
                Log.Debug("connection: " + connection.DataSource);
                using (var sql = new System.Data.SqlClient.SqlCommand(query, connection))
                {
                    Log.Debug("cmd: " + sql);

                    using (var rdr = sql.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            var option1 = rdr.IsDBNull(0) ? "" : rdr.GetString(0);
                            var option2 = rdr.IsDBNull(1) ? "" : rdr.GetString(1);
                            var option3 = rdr.IsDBNull(2) ? "" : rdr.GetString(2);
                            var option4 = rdr.IsDBNull(3) ? "" : rdr.GetString(3);
                            var productName = rdr.IsDBNull(4) ? "" : rdr.GetString(4);

                            if (!ProductOptions.Any(prodOpt => prodOpt.ProductName.Equals(productName)))
                            {
                                ProductOptions.Add(new ProductOptions(option1, option2, option3, option4, productName));
                            }
                        }
                    }
                }
            }
            return ProductOptions;
        }

        /// <summary>
        /// Runs one UPDATE per product on a single open connection with no transaction, so a
        /// failure part way through leaves earlier updates applied. The exception propagates, and
        /// true is returned only when every statement ran. A product that matches no row changes
        /// nothing and raises no error.
        /// </summary>
        public override bool UpdateSQLProducts(List<ProductOptions> products)
        {
            using (var connection = new Database(NameDat.Name, NameDat.NameDatDirectory, NameDat.PartNumber, NameDat.Version).CreateNewSqlConnection(ApplicationType))
            {
                try
                {
                    connection.Open();
                    foreach (var row in products)
                    {
                        // Option1 is always part of the match; Option2 to Option4 match by value
                        // when non-empty, and match NULL or empty columns when empty, since
                        // loading turns NULL into an empty string.
                        var query = "Update PRODUCTLINES set ProductName = @ProductName where Option1=@Option1 ";
                        // For Option1 Base, Option2 Gloss, an empty Option3 and a null Option4,
                        // the WHERE clause becomes: Option1=@Option1 and Option2=@Option2 and
                        // (Option3 IS NULL or Option3='') and (Option4 IS NULL or Option4='').
                        if (!string.IsNullOrEmpty(row.Option2))
                        {
                            query += "and Option2=@Option2 ";
                        }
                        else
                        {
                            query += "and (Option2 IS NULL or Option2='') ";
                        }
                        if (!string.IsNullOrEmpty(row.Option3))
                        {
                            query += "and Option3=@Option3 ";
                        }
                        else
                        {
                            query += "and (Option3 IS NULL or Option3='') ";
                        }
                        if (!string.IsNullOrEmpty(row.Option4))
                        {
                            query += "and Option4=@Option4 ";
                        }
                        else
                        {
                            query += "and (Option4 IS NULL or Option4='') ";
                        }
                        using (var cmd = new System.Data.SqlClient.SqlCommand(query, connection))
                        {
                            // Parameters are added only for options that appear in the WHERE
                            // clause, so each placeholder gets exactly one value; options are
                            // typed NVarChar(50) and the product name NVarChar(255).
                            cmd.Parameters.Add("@Option1", System.Data.SqlDbType.NVarChar, 50, "Option1");
                            cmd.Parameters["@Option1"].Value = row.Option1;
                            if (!string.IsNullOrEmpty(row.Option2))
                            {
                                cmd.Parameters.Add("@Option2", System.Data.SqlDbType.NVarChar, 50, "Option2");
                                cmd.Parameters["@Option2"].Value = row.Option2;
                            }
                            if (!string.IsNullOrEmpty(row.Option3))
                            {
                                cmd.Parameters.Add("@Option3", System.Data.SqlDbType.NVarChar, 50, "Option3");
                                cmd.Parameters["@Option3"].Value = row.Option3;
                            }
                            if (!string.IsNullOrEmpty(row.Option4))
                            {
                                cmd.Parameters.Add("@Option4", System.Data.SqlDbType.NVarChar, 50, "Option4");
                                cmd.Parameters["@Option4"].Value = row.Option4;
                            }
                            cmd.Parameters.Add("@ProductName", System.Data.SqlDbType.NVarChar, 255, "ProductName");
                            cmd.Parameters["@ProductName"].Value = row.ProductName;
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
            return true;
        }
    }
}
