/*
 * Supplies formula-book product names from three sources. LoadFromDatabase opens the database
 * folder through MRFormBook and sets the shared IsGarroviaBusy flag while it reads; it makes one
 * single-name entry per product line, with option 2 joined by "$" and option 3 by "%". LoadFromSQL
 * reads PRODUCTLINES rows with up to four options and keeps the first row for each product name,
 * and UpdateSQLProducts writes names back with one UPDATE per entry. Load uses one of these two
 * sources and then takes names from LoadFromXML wherever all four options match. AddProductOption
 * adds three-option entries, skipping names that are already present.
 */
namespace WombatDao.ProductNames
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Linq;
    using log4net;
    using PriviDor;
    using SoldaTix;
    using SoldaTix.CanSizes;
    using SoldaTix.ProductNames;
    using SoldaTix.ProductOptions;
    using SoldaTix.Utility;
    using WombatLegacy.Dao;

    /// <summary>
    /// Product lines for a formula book. They come from the Garrovia names.dat file or from the
    /// PRODUCTLINES table in SQL Server, and names found in XML can override them.
    /// </summary>
    public class FormulaBookProductNamesIO : ProductNamesIO, IProductNamesSQL, IProductNamesCollector
    {
        /// <summary>
        /// NamesdatFile joins this name to DatabasePath, and whether that file exists decides if
        /// LoadFromDatabase reads anything.
        /// </summary>
        public const string NamesDatFile = "names.dat";

        protected readonly NameDat NameDat;
        protected readonly EApplicationType ApplicationType;

        internal FormulaBookProductNamesIO(string databasePath, EApplicationType applicationType)
            : base(databasePath)
        {
            // An empty path and a folder that does not exist are both rejected with
            // ArgumentException before NameDat reads from the path.
            if (databasePath.IsEmpty())
            {
                throw new ArgumentException("empty databasePath is not valid");
            }

            var directoryExist = FileUtils.DirectoryExist(databasePath);

            if (!directoryExist)
            {
                throw new ArgumentException(string.Format("nonexistant databasePath of [{0}] is not valid", databasePath));
            }

            NameDat = new NameDat(databasePath);
            ApplicationType = applicationType;
        }

        private string NamesdatFile
        {
            get { return FileUtils.PathCombine(DatabasePath, NamesDatFile); }
        }

        /// <summary>
        /// The XML entries are read first, and the main list comes from SQL or from the formula
        /// book depending on the flag. Names are replaced only where all four options are equal,
        /// case-sensitively. For example, a loaded ("Base","A","","") takes "Primer" from an XML
        /// entry ("Base","A","","") named "Primer".
        /// </summary>
        public override List<ProductOptions> Load(bool isGetFromSql)
        {
            var xmlProductOptions = LoadFromXML();

            var productOptions = isGetFromSql ? LoadFromSQL() : LoadFromDatabase();

            if (xmlProductOptions.Count == 0)
            {
                // With no XML entries, the loaded list is returned unchanged.
                return productOptions;
            }

            foreach (var productOption in productOptions)
            {
                foreach (var xmlProductOption in xmlProductOptions)
                {
                    // If the options combination of the productOption we're looking at matches an option combination we found in the XML,
                    // we need to set that productOption's ProductName to the one we found in the XML.
                    if (productOption.Option1.Equals(xmlProductOption.Option1) && 
                        productOption.Option2.Equals(xmlProductOption.Option2) && 
                        productOption.Option3.Equals(xmlProductOption.Option3) && 
                        productOption.Option4.Equals(xmlProductOption.Option4))
                    {
                        productOption.ProductName = xmlProductOption.ProductName;
                        // Only the first matching XML entry is applied to each product option.
                        break;
                    }
                }
            }

            return productOptions;
        }

		public override List<ProductOptions> LoadFromDatabase()
        {
            // The list is cleared before the existence check, so a missing names.dat gives an
            // empty list and the formula book is never opened.
            ProductOptions.Clear();

            if (!File.Exists(NamesdatFile))
            {
                return ProductOptions;
            }

            using (var fb = new MRFormBook())
            {
				var directory = Path.GetDirectoryName(NamesdatFile);
                // The shared busy flag is raised here and lowered in the finally block, together
                // with CloseFB, once reading has ended.
                WombatConstants.IsGarroviaBusy = true;
				fb.OpenDataBase(directory);
                try
                {
                    var fbProductLines = new vectorformulabookproductline();
                    fb.GetProductLines(fbProductLines);

                    foreach (formbook_prodline_wrap formbookProductlinesWrap in fbProductLines)
                    {
                        var productLine = formbookProductlinesWrap.getProductLine();

                        // Names are joined, for example "Enamel" with option 2 "Gloss" gives
                        // "Enamel$Gloss", adding option 3 "Base" gives "Enamel$Gloss%Base", and
                        // option 3 alone gives "Enamel%Base".
                        if (!formbookProductlinesWrap.getOption2().IsEmpty())
                        {
                            productLine = productLine + "$" + formbookProductlinesWrap.getOption2();
                        }
                        if (!formbookProductlinesWrap.getOption3().IsEmpty())
                        {
                            productLine = productLine + "%" + formbookProductlinesWrap.getOption3();
                        }

                        // Each product line is added with the single-argument ProductOptions
                        // constructor, so option fields are not filled here.
                        ProductOptions.Add(new ProductOptions(productLine));
                    }
                }
                finally
                {
                    fb.CloseFB();
                    WombatConstants.IsGarroviaBusy = false;
                }
            }

            return ProductOptions;
        }

        public override string PartNumber
        {
            get { return NameDat.PartNumber; }
        }

        public override string Name
        {
            get { return NameDat.Name; }
        }

        public override string Version
        {
            get { return NameDat.Version; }
        }

        public override string FileType
        {
            get { return "EFB"; }
        }

        /// <summary>
        /// Rows are added to the current list without clearing it first, in ProductName order. NULL
        /// columns are read as empty strings. A row whose product name is already in the list is
        /// skipped even if its options differ, so the first row for each name wins.
        /// </summary>
        public virtual List<ProductOptions> LoadFromSQL()
        {
            Log.Debug("LoadFromSQL: SELECT Option1, Option2, Option3, Option4, ProductName FROM PRODUCTLINES ORDER BY ProductName");
            // The connection target comes from NameDat's name, directory, part number and version
            // together with the application type.
            Database database = new Database(NameDat.Name, NameDat.NameDatDirectory, NameDat.PartNumber, NameDat.Version);
            Log.Debug("database: " + database.Name);
            using (var sqlConnection = database.CreateNewSqlConnection(ApplicationType))
            {
                sqlConnection.Open();
                Log.Debug("connection: " + sqlConnection.DataSource);
                using (var command = new SqlCommand("SELECT Option1, Option2, Option3, Option4, ProductName FROM PRODUCTLINES ORDER BY ProductName", sqlConnection))
                {
                    Log.Debug("cmd: " + command);
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var Option1 = reader.IsDBNull(0) ? "" : reader.GetString(0);
                            var Option2 = reader.IsDBNull(1) ? "" : reader.GetString(1);
                            var Option3 = reader.IsDBNull(2) ? "" : reader.GetString(2);
                            var Option4 = reader.IsDBNull(3) ? "" : reader.GetString(3);
                            var productName = reader.IsDBNull(4) ? "" : reader.GetString(4);
                            if (!ProductOptions.Any(prodOpt => prodOpt.ProductName.Equals(productName)))
                            {
                                ProductOptions.Add(new ProductOptions(Option1, Option2, Option3, Option4, productName));
                            }
                        }
                    }
                }
            }

            return ProductOptions;
        }

        /// <summary>
        /// Options that are empty match NULL or empty columns, so one update renames only the rows
        /// whose options are exactly these. Option1 is always part of the filter.
        /// </summary>
        public virtual bool UpdateSQLProducts(List<ProductOptions> products)
        {
            // The database is located the same way as in LoadFromSQL.
            var database = new Database(NameDat.Name, NameDat.NameDatDirectory, NameDat.PartNumber, NameDat.Version);
            using (SqlConnection sqlConnection = database.CreateNewSqlConnection(ApplicationType))
            {
                // Any exception, including one from Open, ends the loop; it is logged and the method
                // returns false.
                try
                {
                    sqlConnection.Open();

                    foreach (var productOption in products)
                    {
                        // Each entry gets its own statement. Non-empty options are compared
                        // through parameters, and empty ones match NULL or ''. For example,
                        // ("Enamel","Gloss","","") filters on Option1 and Option2 and requires
                        // Option3 and Option4 to be NULL or empty.
                        var updateSql = "Update PRODUCTLINES set ProductName = @ProductName where Option1=@Option1 ";
                        if (!string.IsNullOrEmpty(productOption.Option2))
                        {
                            updateSql += "and Option2=@Option2 ";
                        }
                        else
                        {
                            updateSql += "and (Option2 IS NULL or Option2='') ";
                        }
                        if (!string.IsNullOrEmpty(productOption.Option3))
                        {
                            updateSql += "and Option3=@Option3 ";
                        }
                        else
                        {
                            updateSql += "and (Option3 IS NULL or Option3='') ";
                        }
                        if (!string.IsNullOrEmpty(productOption.Option4))
                        {
                            updateSql += "and Option4=@Option4 ";
                        }
                        else
                        {
                            updateSql += "and (Option4 IS NULL or Option4='') ";
                        }
                        using (var command = new SqlCommand(updateSql, sqlConnection))
                        {
                            // Option parameters are NVarChar of size 50 and the product name is
                            // size 255. Option2 to Option4 parameters are added only when their
                            // clause uses them.
                            command.Parameters.Add("@Option1", SqlDbType.NVarChar, 50, "Option1");
                            command.Parameters["@Option1"].Value = productOption.Option1;
                            if (!string.IsNullOrEmpty(productOption.Option2))
                            {
                                command.Parameters.Add("@Option2", SqlDbType.NVarChar, 50, "Option2");
                                command.Parameters["@Option2"].Value = productOption.Option2;
                            }
                            if (!string.IsNullOrEmpty(productOption.Option3))
                            {
                                command.Parameters.Add("@Option3", SqlDbType.NVarChar, 50, "Option3");
                                command.Parameters["@Option3"].Value = productOption.Option3;
                            }
                            if (!string.IsNullOrEmpty(productOption.Option4))
                            {
                                command.Parameters.Add("@Option4", SqlDbType.NVarChar, 50, "Option4");
                                command.Parameters["@Option4"].Value = productOption.Option4;
                            }
                            command.Parameters.Add("@ProductName", SqlDbType.NVarChar, 255, "ProductName");
                            command.Parameters["@ProductName"].Value = productOption.ProductName;

                            // The statements run one at a time with no transaction, so rows
                            // updated before a failing statement keep their new names even though
                            // the method returns false.
                            command.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("UpdateSQLProducts failed", ex);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads options[0] to options[2], so the list needs at least three entries, and Option4 is
        /// always empty. A product name that is already in the list is ignored.
        /// </summary>
        public void AddProductOption(List<string> options, string productName)
        {
            if (!ProductOptions.Any(prodOpt => prodOpt.ProductName.Equals(productName)))
            {
                ProductOptions.Add(new ProductOptions(options[0], options[1], options[2], "", productName));
            }
        }

        /// <summary>
        /// One logger is shared by all instances.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(FormulaBookProductNamesIO));
    }
}
