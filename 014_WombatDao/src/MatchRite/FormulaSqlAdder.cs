/*
 * Writes formula books into one shared SQL Server database through parameterised commands.
 * AddFormulaBook creates the FORMULABOOK row and returns its Guid, and every later call takes that
 * Guid to tie can sizes, delimiters and formulas to the book. Can sizes must be added before
 * formulas, because each formula looks up its can size id first in the per-book list that
 * AddCanSizes keeps in memory, then in the CANSIZES table, and throws when neither has it. Colours
 * and product lines are looked up by their values and inserted only when missing, so books reuse
 * them, while each formula and its colorant quantities are always new rows. Command and the
 * delimiter helpers are internal static so the schema 2 writer builds commands and DELIMITERS rows
 * the same way.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using PriviDor.Dao;
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.ProductNames;
using WombatDao.ProductNames;

namespace WombatDao.MatchRite
{
    /// <summary>
    /// Schema 1 writer: formula books share the MatchRite database (the tables of the CreateSql
    /// script), each keyed by the Guid of its FORMULABOOK row; colours and product lines are
    /// shared between books, formulas, can sizes and delimiters belong to one book.
    /// </summary>
    public class FormulaSqlAdder : IFormulaSqlAdder
    {
        private readonly string _connectionString;
        /// <summary>
        /// Can name to CANSIZES id per formula book, filled by AddCanSizes of this instance; a
        /// second AddCanSizes for the same book replaces the list instead of extending it.
        /// </summary>
        private readonly Dictionary<Guid, List<CanNameId>> _canSizeIds = new Dictionary<Guid, List<CanNameId>>();

        public FormulaSqlAdder(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// Opens a connection for this one statement and discards the result; used for the single
        /// inserts outside the bulk loops.
        /// </summary>
        private void Execute(string sql, params object[] args)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                connection.Open();
                Execute(connection, sql, args);
            }
        }

        /// <summary>
        /// Statements that begin with the exact text SELECT run as scalars and return the first
        /// column of the first row, or null when no row matches; all others return the affected row
        /// count as a boxed int. GetOrAdd and CanSizeId rely on this to receive the found Guid.
        /// </summary>
        private static object Execute(SqlConnection connection, string sql, params object[] args)
        {
            using (var command = Command(connection, sql, args))
            {
                return sql.StartsWith("SELECT") ? command.ExecuteScalar() : command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A command with its parameters given as name and value pairs (null sent as DBNull).
        /// </summary>
        internal static SqlCommand Command(SqlConnection connection, string sql, object[] args)
        {
            var command = new SqlCommand(sql, connection);
            // args must alternate parameter name and value, so its count is even: for { "@A", 1,
            // "@B", null } the loop runs for i = 0 and 2 and adds @A = 1 and @B = DBNull.
            for (int i = 0; i < args.Length; i += 2)
            {
                command.Parameters.AddWithValue((string)args[i], args[i + 1] ?? DBNull.Value);
            }
            return command;
        }

        public Guid AddFormulaBook(IDatabase database)
        {
            // A fresh id on each call, so adding the same database twice gives two separate books.
            Guid id = Guid.NewGuid();
            Execute("INSERT INTO FORMULABOOK (FormulaBookId, FormulaBookName, FormulaBookPart, FormulaBookVersion) VALUES (@FormulaBookId, @FormulaBookName, @FormulaBookPart, @FormulaBookVersion)",
                    "@FormulaBookId", id, "@FormulaBookName", database.Name, "@FormulaBookPart", database.Part, "@FormulaBookVersion", database.Version);
            return id;
        }

        /// <summary>
        /// The can sizes of the book's folder (its can size ini).
        /// </summary>
        public void AddCansizesForDatabase(IDatabase databaseToAdd, Guid formulaBookID)
        {
            // The can size ini is read from the database's folder, and its can order becomes
            // CanIndex.
            AddCanSizes(formulaBookID, new CanSizeIniFactory().CreateCanSizeIni(databaseToAdd).Cans);
        }

        public void AddCanSizes(Guid formulaBookId, IEnumerable<ICanSize> canSizes)
        {
            var ids = new List<CanNameId>();
            using (var connection = new SqlConnection(_connectionString))
            {
                connection.Open();
                int index = 0;
                foreach (ICanSize canSize in canSizes)
                {
                    var id = new CanNameId { CanName = canSize.Name, CanId = Guid.NewGuid() };
                    Execute(connection, "INSERT INTO CANSIZES (CanSizeId, FormulaBookId, CanName, ShortName, CanVolume, CanIndex) VALUES (@CanSizeId, @FormulaBookId, @CanName, @ShortName, @CanVolume, @CanIndex)",
                            "@CanSizeId", id.CanId, "@FormulaBookId", formulaBookId, "@CanName", canSize.Name, "@ShortName", canSize.ShortName ?? "",
                            "@CanVolume", (double)canSize.Volume, "@CanIndex", index++);
                    ids.Add(id);
                }
            }
            _canSizeIds[formulaBookId] = ids;
        }

        public void AddDelimitersToFormulaBook(Guid formulaBookID, FormulaDisplaySettings delimiterSettings)
        {
            AddDelimiters(formulaBookID, DelimiterValues(delimiterSettings));
        }

        public void AddDelimitersToFormulaBook(Guid formulaBookID, IDelimiters delimiters)
        {
            AddDelimiters(formulaBookID, DelimiterValues(delimiters));
        }

        /// <summary>
        /// Title, unit, prefix and suffix of the major to sub-sub-minor units, then the termination
        /// string, as the DELIMITERS table of both schemas holds them.
        /// </summary>
        internal static object[] DelimiterValues(FormulaDisplaySettings delimiterSettings)
        {
            // Seventeen values in the order AddDelimiterColumns reads them: four per level, then
            // the termination string. The settings hold units as text, which ParseUnit turns into
            // numbers; the sub-sub-minor prefix and suffix and the termination string are written
            // as empty strings.
            return new object[]
            {
                delimiterSettings.MajorTitle, ParseUnit(delimiterSettings.MajorValue), delimiterSettings.MajorPrefix, delimiterSettings.MajorSuffix,
                delimiterSettings.MinorTitle, ParseUnit(delimiterSettings.MinorValue), delimiterSettings.MinorPrefix, delimiterSettings.MinorSuffix,
                delimiterSettings.SubMinorTitle, ParseUnit(delimiterSettings.SubMinorValue), delimiterSettings.SubMinorPrefix, delimiterSettings.SubMinorSuffix,
                delimiterSettings.SubSubMinorTitle, ParseUnit(delimiterSettings.SubSubMinorValue), "", "", ""
            };
        }

        internal static object[] DelimiterValues(IDelimiters delimiters)
        {
            // Same seventeen-slot layout as the settings overload, with the units passed on as the
            // IDelimiters gives them.
            return new object[]
            {
                delimiters.MajorTitle, delimiters.MajorUnit, delimiters.MajorPrefix, delimiters.MajorSuffix,
                delimiters.MinorTitle, delimiters.MinorUnit, delimiters.MinorPrefix, delimiters.MinorSuffix,
                delimiters.SubMinorTitle, delimiters.SubMinorUnit, delimiters.SubMinorPrefix, delimiters.SubMinorSuffix,
                delimiters.SubSubMinorTitle, delimiters.SubSubMinorUnit, delimiters.SubSubMinorPrefix, delimiters.SubSubMinorSuffix,
                delimiters.TerminationString
            };
        }

        private static double ParseUnit(string value)
        {
            double unit;
            // Invariant culture with Float style: "0.5" gives 0.5, while null, empty, "1,5" or any
            // other text that does not parse gives 0 instead of an error.
            return double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out unit) ? unit : 0;
        }

        /// <summary>
        /// Adds the DELIMITERS columns of DelimiterValues to columns, and their parameters to args:
        /// the major unit as a float, the other units as decimals, texts with "" for null.
        /// </summary>
        internal static void AddDelimiterColumns(object[] values, List<string> columns, List<object> args)
        {
            // Slot i of values maps to level i / 4 and field i % 4: for i = 5 that is levels[1]
            // and "Unit", the column MinorUnit. Parameter names are the column names with @, which
            // AddDelimiters relies on when it builds the VALUES list.
            string[] levels = { "Major", "Minor", "SubMinor", "SubSubMinor" };
            for (int i = 0; i < 16; i++)
            {
                string column = levels[i / 4] + new[] { "Title", "Unit", "Prefix", "Suffix" }[i % 4];
                columns.Add(column);
                args.Add("@" + column);
                // Titles, prefixes and suffixes go as text with null sent as ""; slot 1, the major
                // unit, goes as a double and slots 5, 9 and 13 as decimals. Convert turns a null
                // unit into 0 and throws FormatException on a non-numeric string.
                args.Add(i % 4 != 1 ? (values[i] ?? "") : i == 1 ? (object)Convert.ToDouble(values[i]) : Convert.ToDecimal(values[i]));
            }
            columns.Add("TerminationString");
            args.Add("@TerminationString");
            // Slot 16 is the termination string, so values must hold at least 17 entries.
            args.Add(values[16] ?? "");
        }

        private void AddDelimiters(Guid formulaBookId, object[] values)
        {
            // FormulaBookId comes first so the row belongs to the book; the seventeen delimiter
            // columns follow.
            var columns = new List<string> { "FormulaBookId" };
            var args = new List<object> { "@FormulaBookId", formulaBookId };
            AddDelimiterColumns(values, columns, args);
            Execute("INSERT INTO DELIMITERS (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", columns.Select(c => "@" + c)) + ")", args.ToArray());
        }

        private static Guid GetOrAdd(SqlConnection connection, string selectSql, string insertSql, params object[] args)
        {
            // Runs the SELECT with the same name and value pairs the insert will get; the result
            // is a Guid only when a matching row exists.
            object found = Execute(connection, selectSql, args);
            if (found is Guid)
            {
                return (Guid)found;
            }
            Guid id = Guid.NewGuid();
            // @Id is put in front of the key pairs, so insertSql must call its id parameter @Id
            // and use the same parameter names as selectSql.
            Execute(connection, insertSql, new object[] { "@Id", id }.Concat(args).ToArray());
            return id;
        }

        private Guid CanSizeId(Guid formulaBookId, SqlConnection connection, ICanSize canSize)
        {
            List<CanNameId> ids;
            // The in-memory list covers only can sizes added by this instance; books written
            // earlier are served by the query below.
            if (_canSizeIds.TryGetValue(formulaBookId, out ids))
            {
                // Names compare by ordinal, case-sensitive equality here, while the query below
                // compares by the column's collation.
                CanNameId id = ids.FirstOrDefault(c => c.CanName == canSize.Name);
                if (id != null) return id.CanId;
            }
            object found = Execute(connection, "SELECT CanSizeId FROM CANSIZES WHERE FormulaBookId = @FormulaBookId AND CanName = @CanName", "@FormulaBookId", formulaBookId, "@CanName", canSize.Name);
            if (found is Guid) return (Guid)found;
            // A can size found in neither place stops the whole AddFormulas call, with the
            // formulas before it already written.
            throw new ApplicationException(string.Format("Can size [{0}] is not in formula book {1}", canSize.Name, formulaBookId));
        }

        private void AddFormula(SqlConnection connection, Guid formulaBookId, string colorName, string colorNumber, string baseName,
                                IList<string> options, string productName, Guid canSizeId, IEnumerable<IPigmentQuantity> pigments)
        {
            // Colours are shared between books: one COLORS row per name and number pair, with null
            // written as "" so lookup and insert agree.
            Guid colorId = GetOrAdd(connection, "SELECT ColorId FROM COLORS WHERE ColorName = @ColorName AND ColorNumber = @ColorNumber",
                                    "INSERT INTO COLORS (ColorId, ColorName, ColorNumber) VALUES (@Id, @ColorName, @ColorNumber)",
                                    "@ColorName", colorName ?? "", "@ColorNumber", colorNumber ?? "");
            // Exactly four option values, missing or empty ones as "".
            var values = Enumerable.Range(0, 4).Select(i => i < options.Count && !string.IsNullOrEmpty(options[i]) ? options[i] : "").ToArray();
            // A product line is the base name, the four options and the product name together; a
            // difference in any of them gives a new row.
            Guid productLineId = GetOrAdd(connection, "SELECT ProductLineId FROM PRODUCTLINES WHERE BaseName = @BaseName AND Option1 = @Option1 AND Option2 = @Option2 AND Option3 = @Option3 AND Option4 = @Option4 AND ProductName = @ProductName",
                                          "INSERT INTO PRODUCTLINES (ProductLineId, BaseName, Option1, Option2, Option3, Option4, ProductName) VALUES (@Id, @BaseName, @Option1, @Option2, @Option3, @Option4, @ProductName)",
                                          "@BaseName", baseName ?? "", "@Option1", values[0], "@Option2", values[1], "@Option3", values[2], "@Option4", values[3], "@ProductName", productName ?? "");
            Guid formulaId = Guid.NewGuid();
            Execute(connection, "INSERT INTO FORMULAS (FormulaId, FormulaBookId, ColorId, ProductLineId, CanSizeId) VALUES (@FormulaId, @FormulaBookId, @ColorId, @ProductLineId, @CanSizeId)",
                    "@FormulaId", formulaId, "@FormulaBookId", formulaBookId, "@ColorId", colorId, "@ProductLineId", productLineId, "@CanSizeId", canSizeId);
            foreach (IPigmentQuantity pigment in pigments)
            {
                // One COLORANTQUANTITIES row per pigment under the new formula id, each amount
                // cast to int.
                Execute(connection, "INSERT INTO COLORANTQUANTITIES (FormulaId, ColorantName, MajorAmount, MinorAmount, SubMinorAmount, SubSubMinorAmount) VALUES (@FormulaId, @ColorantName, @MajorAmount, @MinorAmount, @SubMinorAmount, @SubSubMinorAmount)",
                        "@FormulaId", formulaId, "@ColorantName", pigment.PigmentName, "@MajorAmount", (int)pigment.MajorAmount, "@MinorAmount", (int)pigment.MinorAmount,
                        "@SubMinorAmount", (int)pigment.SubMinorAmount, "@SubSubMinorAmount", (int)pigment.SubSubMinorAmount);
            }
        }

        /// <summary>
        /// Each item of the converter data is a colour with one formula in its native can size.
        /// </summary>
        public bool AddFormulas(IMatchriteDatabaseConverterData matchriteDatabaseConverterData, Guid formulaBookId, IProductNamesSQL productOptions)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                connection.Open();
                foreach (var item in matchriteDatabaseConverterData.MatchriteDatabaseColors)
                {
                    var formulaColorItem = item.FormulaColorItem;
                    // Empty options are removed and the kept ones close up: Option1 "" and Option2
                    // "Flat" give the single option "Flat" in the first slot.
                    var options = new List<string> { formulaColorItem.Option1Value, formulaColorItem.Option2Value, formulaColorItem.Option3Value, formulaColorItem.Option4Value }
                        .Where(o => !string.IsNullOrEmpty(o)).ToList();
                    string productName = formulaColorItem.ColorCollectionItem.Product;
                    // Without a product on the colour, the options joined by spaces stand in as
                    // the product name, e.g. "Interior Flat".
                    if (string.IsNullOrEmpty(productName)) productName = string.Join(" ", options);
                    // The formula's can size is matched by name in the converter's list, else the
                    // list's first entry is used; an empty list makes First throw.
                    var canSize = matchriteDatabaseConverterData.CanSizesList.FirstOrDefault(c => c.Name == formulaColorItem.CanSize) ?? matchriteDatabaseConverterData.CanSizesList.First();
                    AddFormula(connection, formulaBookId, formulaColorItem.ColorCollectionItem.Name, formulaColorItem.ColorCollectionItem.Number,
                               formulaColorItem.BaseIdentifierName, options, productName, CanSizeId(formulaBookId, connection, canSize), formulaColorItem.PigmentQuantityList);
                    // AddProductOption gets at least three entries, padded with ""; four options
                    // stay four.
                    var padded = new List<string>(options);
                    while (padded.Count < 3) padded.Add("");
                    productOptions.AddProductOption(padded, productName);
                }
            }
            return true;
        }

        public void AddFormulas(Guid formulaBookId, IList<IColorItem> colorItems, IDictionary<IColorItem, IList<Formula>> allFormulas,
                                List<SoldaTix.ProductOptions.ProductOptions> productOptions, IProductNames productNames)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                connection.Open();
                foreach (IColorItem colorItem in colorItems)
                {
                    IList<Formula> formulas;
                    // Colours without an entry in allFormulas are skipped and nothing is written
                    // for them.
                    if (!allFormulas.TryGetValue(colorItem, out formulas)) continue;
                    foreach (Formula formula in formulas)
                    {
                        var options = new List<string> { formula.Option1, formula.Option2, formula.Option3 }.Where(o => !string.IsNullOrEmpty(o)).ToList();
                        // The product name comes first from productNames when there are options,
                        // then from the first matching productOptions entry, and last from the
                        // formula's product line.
                        string productName = productNames != null && options.Count > 0 ? productNames.GetProductNameFor(options) : null;
                        if (string.IsNullOrEmpty(productName) && productOptions != null)
                        {
                            // Only as many options as the formula has are compared: with one
                            // option only Option1 must match, so the first entry with that Option1
                            // wins; with no options nothing matches.
                            var match = productOptions.FirstOrDefault(p => options.Count > 0 && p.Option1 == options[0] && (options.Count < 2 || p.Option2 == options[1]) && (options.Count < 3 || p.Option3 == options[2]));
                            productName = match == null ? null : match.ProductName;
                        }
                        AddFormula(connection, formulaBookId, colorItem.Name, colorItem.Number, formula.BaseName, options,
                                   string.IsNullOrEmpty(productName) ? formula.ProductLine : productName,
                                   CanSizeId(formulaBookId, connection, formula.CanSize), formula.PigmentQuantities);
                    }
                }
            }
        }
    }
}
