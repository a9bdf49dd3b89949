/*
 * Fills a schema 2 database for one paint line through parameterised SQL, with each public call
 * opening its own connection. Every integer id comes from NextId, which reads a table's MAX once
 * and then counts up in memory, and bases, colorants, collections, product lines and can sizes are
 * held in dictionaries so repeated names reuse one row; ResetDatabaseIDs drops all of this so the
 * next call reads the tables again. Can sizes must be written before formulas, which look up their
 * native and allowed can size ids by name and by CanIndex order. Barcodes come after product lines
 * and bases, since each barcode finds its product line by base name and options. Progress and busy
 * text go to the optional callbacks given at construction.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using ColorLibWrapper.ColorSpace;
using log4net;
using PriviDor.Dao;
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.Fandeck;
using SoldaTix.ProductNames;
using SoldaTix.Utility;
using WombatLegacy.BaseBarcode;
using WombatDao.ProductNames;
using WombatDao.Properties;

namespace WombatDao.MatchRite
{
    /// <summary>
    /// Writes a schema 2 database (the tables of the CreateSql2 script): one MATCHRITEDATABASE
    /// row, delimiters, can sizes, colours with their reflectances, product lines, bases,
    /// formulas with allowed can sizes and colorant quantities, barcodes, colorants and
    /// formulation info files. Every id is an int given here, one more than the table's largest.
    /// </summary>
    public class FormulaSqlAdderVersion2 : IFormulaSqlAdderSchema2
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(FormulaSqlAdderVersion2));
        /// <summary>
        /// Collection used for colours that give a null or empty collection name.
        /// </summary>
        private const string DefaultCollectionName = "Default";
        private const string BaseBarcodesXmlFile = "BaseBarcodes.xml";

        private readonly string _connectionString;
        private readonly GenericEventWithIntHandler _onSaveProgressPercentChanged;
        private readonly GenericEventWithStringHandler _onBusyTextChanged;

        /// <summary>
        /// Can name to CANSIZES id in CanIndex order; the position in this list is the bit number
        /// in a formula's can size mask.
        /// </summary>
        private readonly List<CanNameId2> _canSizeIds = new List<CanNameId2>();
        /// <summary>
        /// Name-to-id caches of rows found or inserted by this instance; ProductLineId checks only
        /// its cache, while the others fall back to a SELECT before inserting.
        /// </summary>
        private readonly Dictionary<string, int> _baseIds = new Dictionary<string, int>();
        private readonly Dictionary<string, int> _productLineIds = new Dictionary<string, int>();
        private readonly Dictionary<string, int> _collectionIds = new Dictionary<string, int>();
        private readonly Dictionary<string, int> _colorantIds = new Dictionary<string, int>();
        /// <summary>
        /// Table name to the next id to hand out, seeded from the table's MAX on first use.
        /// </summary>
        private readonly Dictionary<string, int> _nextIds = new Dictionary<string, int>();

        public FormulaSqlAdderVersion2(string connectionString)
            : this(connectionString, null, null)
        {
        }

        public FormulaSqlAdderVersion2(string connectionString, GenericEventWithIntHandler onSaveProgressPercentChanged, GenericEventWithStringHandler onBusyTextChanged)
        {
            _connectionString = connectionString;
            _onSaveProgressPercentChanged = onSaveProgressPercentChanged;
            _onBusyTextChanged = onBusyTextChanged;
        }

        #region SQL helpers

        /// <summary>
        /// The caller owns the returned open connection and disposes it with using.
        /// </summary>
        private SqlConnection Open()
        {
            var connection = new SqlConnection(_connectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Returns the affected row count; unlike the schema 1 helper it never runs a scalar.
        /// </summary>
        private static int Execute(SqlConnection connection, string sql, params object[] args)
        {
            using (var command = FormulaSqlAdder.Command(connection, sql, args))
            {
                return command.ExecuteNonQuery();
            }
        }

        private static object Scalar(SqlConnection connection, string sql, params object[] args)
        {
            using (var command = FormulaSqlAdder.Command(connection, sql, args))
            {
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// The next free id of a table: one more than the largest stored, read once per reset.
        /// </summary>
        private int NextId(SqlConnection connection, string table, string idColumn)
        {
            int next;
            if (!_nextIds.TryGetValue(table, out next))
            {
                // Read once per table until ResetDatabaseIDs; ids written to the table by anything
                // else in the meantime are not seen, so other writers must not insert into these
                // tables while this instance is in use.
                object max = Scalar(connection, string.Format("SELECT MAX({0}) FROM {1}", idColumn, table));
                // An empty table gives DBNull and the first id is 1; with a largest stored id of 7
                // this call returns 8 and stores 9 for the next call.
                next = max == null || max == DBNull.Value ? 1 : Convert.ToInt32(max) + 1;
            }
            _nextIds[table] = next + 1;
            return next;
        }

        private int GetOrAdd(SqlConnection connection, Dictionary<string, int> cache, string key, string table, string idColumn, string keyQuery, Func<int, int> insert, params object[] keyArgs)
        {
            // The key is looked for first in the cache, then with keyQuery and keyArgs; only when
            // neither finds it is a new id taken and insert called with it.
            int id;
            if (cache.TryGetValue(key, out id))
            {
                return id;
            }
            object found = Scalar(connection, keyQuery, keyArgs);
            if (found != null && found != DBNull.Value)
            {
                id = Convert.ToInt32(found);
            }
            else
            {
                id = NextId(connection, table, idColumn);
                insert(id);
            }
            // Found and inserted ids are both cached, so later calls with the same key run no SQL.
            cache[key] = id;
            return id;
        }

        private void ReportProgress(int done, int total)
        {
            // No callback or a zero total means no report, as when AddFormulas keeps its default
            // total of 0.
            if (_onSaveProgressPercentChanged != null && total > 0)
            {
                // Integer percent rounded down: 3 done of 8 gives 300 / 8 = 37.
                _onSaveProgressPercentChanged(done * 100 / total);
            }
        }

        private void ReportBusy(string text)
        {
            if (_onBusyTextChanged != null)
            {
                _onBusyTextChanged(text);
            }
        }

        #endregion

        public int AddDatabase(IDatabase database)
        {
            using (var connection = Open())
            {
                // The table holds a single row: any earlier row is removed and the new one always
                // gets id 1, which is also the return value.
                Execute(connection, "DELETE FROM MATCHRITEDATABASE");
                Execute(connection, "INSERT INTO MATCHRITEDATABASE (DatabaseId, DatabaseName, DatabasePartNumber, DatabaseVersion, SchemaVersion) VALUES (1, @DatabaseName, @DatabasePartNumber, @DatabaseVersion, @SchemaVersion)",
                        "@DatabaseName", database.Name, "@DatabasePartNumber", database.Part, "@DatabaseVersion", database.Version, "@SchemaVersion", SqlSchemaVersion.Current);
            }
            return 1;
        }

        public void AddDelimitersToDatabase(FormulaDisplaySettings delimiterSettings)
        {
            AddDelimiters(FormulaSqlAdder.DelimiterValues(delimiterSettings));
        }

        /// <summary>
        /// Delimiters taken from an IDelimiters (a formula book's name.dat), for the converters
        /// that read them from the source database.
        /// </summary>
        public void AddDelimitersToDatabase(IDelimiters delimiters)
        {
            AddDelimiters(FormulaSqlAdder.DelimiterValues(delimiters));
        }

        private void AddDelimiters(object[] values)
        {
            var columns = new List<string>();
            var args = new List<object>();
            FormulaSqlAdder.AddDelimiterColumns(values, columns, args);
            using (var connection = Open())
            {
                // Delimiters likewise hold one row with id 1; columns and typed values come from
                // the schema 1 helper, without a formula book id.
                Execute(connection, "DELETE FROM DELIMITERS");
                Execute(connection, "INSERT INTO DELIMITERS (DelimiterId, " + string.Join(", ", columns) + ") VALUES (1, " +
                                    string.Join(", ", columns.Select(c => "@" + c)) + ")", args.ToArray());
            }
        }

        public void AddCansizes(List<ICanSize> cansizes, int defaultCanSizeIndex)
        {
            using (var connection = Open())
            {
                // Each can's CanIndex is its list position, and only the one at
                // defaultCanSizeIndex is marked Y; an index outside the list marks none.
                for (int i = 0; i < cansizes.Count; i++)
                {
                    ICanSize canSize = cansizes[i];
                    int id = NextId(connection, "CANSIZES", "CanSizeId");
                    Execute(connection, "INSERT INTO CANSIZES (CanSizeId, CanName, ShortName, CanVolume, CanIndex, IsDefault) VALUES (@CanSizeId, @CanName, @ShortName, @CanVolume, @CanIndex, @IsDefault)",
                            "@CanSizeId", id, "@CanName", canSize.Name, "@ShortName", canSize.ShortName ?? "", "@CanVolume", (double)canSize.Volume,
                            "@CanIndex", i, "@IsDefault", i == defaultCanSizeIndex ? "Y" : "N");
                    // Appending here stops CanSizeIds from reloading the table: when the cache was
                    // empty before this call, can sizes already in the table stay out of it until
                    // ResetDatabaseIDs.
                    _canSizeIds.Add(new CanNameId2 { CanName = canSize.Name, CanId = id });
                }
            }
        }

        public void ResetDatabaseIDs()
        {
            // Clears every cache, next ids included, so later calls start again from what the
            // tables hold.
            _canSizeIds.Clear();
            _baseIds.Clear();
            _productLineIds.Clear();
            _collectionIds.Clear();
            _colorantIds.Clear();
            _nextIds.Clear();
        }

        private List<CanNameId2> CanSizeIds(SqlConnection connection)
        {
            // Loaded from the table only while empty; ORDER BY CanIndex makes list position match
            // the can size bit numbers used by AddFormulas.
            if (_canSizeIds.Count == 0)
            {
                using (var command = new SqlCommand("SELECT CanSizeId, CanName FROM CANSIZES ORDER BY CanIndex", connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        _canSizeIds.Add(new CanNameId2 { CanId = reader.GetInt32(0), CanName = reader.GetString(1) });
                    }
                }
            }
            return _canSizeIds;
        }

        private int CollectionId(SqlConnection connection, string collectionName)
        {
            collectionName = string.IsNullOrEmpty(collectionName) ? DefaultCollectionName : collectionName;
            return GetOrAdd(connection, _collectionIds, collectionName, "COLORCOLLECTIONS", "CollectionId",
                            "SELECT CollectionId FROM COLORCOLLECTIONS WHERE CollectionName = @CollectionName",
                            id => Execute(connection, "INSERT INTO COLORCOLLECTIONS (CollectionId, CollectionName) VALUES (@CollectionId, @CollectionName)", "@CollectionId", id, "@CollectionName", collectionName),
                            "@CollectionName", collectionName);
        }

        private int BaseId(SqlConnection connection, string baseName, string displayName, string calsetName)
        {
            // A null base name becomes ""; a missing display name takes the base name and a
            // missing calset "". A base already stored keeps the values it was first written with.
            baseName = baseName ?? "";
            return GetOrAdd(connection, _baseIds, baseName, "BASES", "BaseId",
                            "SELECT BaseId FROM BASES WHERE BaseName = @BaseName",
                            id => Execute(connection, "INSERT INTO BASES (BaseId, BaseName, DisplayName, CalsetName) VALUES (@BaseId, @BaseName, @DisplayName, @CalsetName)",
                                          "@BaseId", id, "@BaseName", baseName, "@DisplayName", displayName ?? baseName, "@CalsetName", calsetName ?? ""),
                            "@BaseName", baseName);
        }

        private int ProductLineId(SqlConnection connection, int baseId, IList<string> options, string productName)
        {
            // Missing or empty options become null and are stored as NULL, not "".
            var values = Enumerable.Range(0, 4).Select(i => i < options.Count && !string.IsNullOrEmpty(options[i]) ? options[i] : null).ToArray();
            // Key of base id, four options and product name, nulls joined as empty: base 3,
            // options "Int" and "Flat", product "Wall" gives "3|Int|Flat|||Wall".
            string key = baseId + "|" + string.Join("|", values) + "|" + productName;
            int id;
            // No SELECT is made here: only this cache decides whether the product line already
            // exists.
            if (_productLineIds.TryGetValue(key, out id))
            {
                return id;
            }
            id = NextId(connection, "PRODUCTLINES", "ProductLineId");
            Execute(connection, "INSERT INTO PRODUCTLINES (ProductLineId, BaseId, Option1, Option2, Option3, Option4, ProductName) VALUES (@ProductLineId, @BaseId, @Option1, @Option2, @Option3, @Option4, @ProductName)",
                    "@ProductLineId", id, "@BaseId", baseId, "@Option1", values[0], "@Option2", values[1], "@Option3", values[2], "@Option4", values[3], "@ProductName", productName ?? "");
            _productLineIds[key] = id;
            return id;
        }

        private int ColorantId(SqlConnection connection, string colorantName, System.Drawing.Color color)
        {
            // The RGB is written only when the colorant is first inserted; later calls with the
            // same name leave it unchanged.
            return GetOrAdd(connection, _colorantIds, colorantName, "COLORANTS", "ColorantId",
                            "SELECT ColorantId FROM COLORANTS WHERE ColorantName = @ColorantName",
                            id => Execute(connection, "INSERT INTO COLORANTS (ColorantId, ColorantName, R, G, B) VALUES (@ColorantId, @ColorantName, @R, @G, @B)",
                                          "@ColorantId", id, "@ColorantName", colorantName, "@R", (int)color.R, "@G", (int)color.G, "@B", (int)color.B),
                            "@ColorantName", colorantName);
        }

        private int AddColor(SqlConnection connection, string name, string number, string collectionName, string barCode, IReflectanceSet reflectances)
        {
            // Every call inserts a new colour row; any merging of repeated colours is left to the
            // caller.
            int colorId = NextId(connection, "COLORS", "ColorId");
            Execute(connection, "INSERT INTO COLORS (ColorId, ColorName, ColorNumber, CollectionId, BarCode) VALUES (@ColorId, @ColorName, @ColorNumber, @CollectionId, @BarCode)",
                    "@ColorId", colorId, "@ColorName", name ?? "", "@ColorNumber", number ?? "", "@CollectionId", CollectionId(connection, collectionName), "@BarCode", barCode);
            // Reflectances are written only when the set is a ReflectanceSet; null or other
            // IReflectanceSet types add none.
            var reflectanceSet = reflectances as ReflectanceSet;
            if (reflectanceSet != null)
            {
                // Distinct keeps one REFLECTANCES row per geometry even when the set lists a
                // geometry twice.
                foreach (EGeometry geometry in reflectanceSet.GetSupportedGeometries().Distinct())
                {
                    AddReflectances(connection, colorId, geometry, reflectanceSet.GetReflectances(geometry));
                }
            }
            return colorId;
        }

        /// <summary>
        /// One REFLECTANCES row per geometry; 31 values lie 10 nm apart from 400 nm, 16 values 20 nm.
        /// </summary>
        private void AddReflectances(SqlConnection connection, int colorId, EGeometry geometry, double[] values)
        {
            // A null or empty array leaves the colour without a REFLECTANCES row for this
            // geometry.
            if (values == null || values.Length == 0)
            {
                return;
            }
            int reflectanceId = NextId(connection, "REFLECTANCES", "ReflectanceId");
            Execute(connection, "INSERT INTO REFLECTANCES (ReflectanceId, ColorId, Geometry) VALUES (@ReflectanceId, @ColorId, @Geometry)",
                    "@ReflectanceId", reflectanceId, "@ColorId", colorId, "@Geometry", (short)geometry);
            // 31 values run from 400 to 700 nm in 10 nm steps; any other length uses 20 nm steps,
            // so 16 values also end at 700 nm.
            int step = values.Length == 31 ? 10 : 20;
            for (int i = 0; i < values.Length; i++)
            {
                Execute(connection, "INSERT INTO REFLECTANCEVALUES (ReflectanceId, Wavelength, Value) VALUES (@ReflectanceId, @Wavelength, @Value)",
                        "@ReflectanceId", reflectanceId, "@Wavelength", 400 + i * step, "@Value", values[i]);
            }
        }

        private void AddFormula(SqlConnection connection, int colorId, int productLineId, int productLineIndex, int nativeCanSizeId, short messageId,
                                IEnumerable<int> allowedCanSizeIds, IEnumerable<IPigmentQuantity> pigments)
        {
            int formulaId = NextId(connection, "FORMULAS", "FormulaId");
            // MessageId is stored as its text when positive, otherwise as NULL.
            Execute(connection, "INSERT INTO FORMULAS (FormulaId, ColorId, ProductLineId, ProductLineIndex, NativeCanSizeId, MessageId) VALUES (@FormulaId, @ColorId, @ProductLineId, @ProductLineIndex, @NativeCanSizeId, @MessageId)",
                    "@FormulaId", formulaId, "@ColorId", colorId, "@ProductLineId", productLineId, "@ProductLineIndex", productLineIndex,
                    "@NativeCanSizeId", nativeCanSizeId, "@MessageId", messageId > 0 ? messageId.ToString() : null);
            // One ALLOWEDCANSIZES row per id; an empty sequence writes none.
            foreach (int canSizeId in allowedCanSizeIds)
            {
                Execute(connection, "INSERT INTO ALLOWEDCANSIZES (FormulaId, CanSizeId) VALUES (@FormulaId, @CanSizeId)", "@FormulaId", formulaId, "@CanSizeId", canSizeId);
            }
            foreach (IPigmentQuantity pigment in pigments)
            {
                // Each pigment's colorant is found or created by name, its RGB used only on first
                // insert; the amounts are cast to int.
                Execute(connection, "INSERT INTO COLORANTQUANTITIES (FormulaId, ColorantId, MajorAmount, MinorAmount, SubMinorAmount, SubSubMinorAmount) VALUES (@FormulaId, @ColorantId, @MajorAmount, @MinorAmount, @SubMinorAmount, @SubSubMinorAmount)",
                        "@FormulaId", formulaId, "@ColorantId", ColorantId(connection, pigment.PigmentName, pigment.RGB),
                        "@MajorAmount", (int)pigment.MajorAmount, "@MinorAmount", (int)pigment.MinorAmount,
                        "@SubMinorAmount", (int)pigment.SubMinorAmount, "@SubSubMinorAmount", (int)pigment.SubSubMinorAmount);
            }
        }

        private int CanSizeId(SqlConnection connection, ICanSize canSize)
        {
            // A null can size, or a name not among the database's can sizes, throws.
            CanNameId2 canNameId = canSize == null ? null : CanSizeIds(connection).FirstOrDefault(c => c.CanName == canSize.Name);
            if (canNameId == null)
            {
                throw new ApplicationException(string.Format("Can size [{0}] is not in the database", canSize == null ? "" : canSize.Name));
            }
            return canNameId.CanId;
        }

        /// <summary>
        /// Colours of a formula book with their formulas (as read from the Garrovia engine). Each
        /// formula may be mixed in any can size of the database; its product name comes from the
        /// product names for its option selections, or is the product line itself.
        /// </summary>
        public void AddFormulas(IList<IColorItem> colorItems, IDictionary<IColorItem, IList<Formula>> allFormulas,
                                List<SoldaTix.ProductOptions.ProductOptions> productOptions, IProductNames productNames,
                                IDatabase database, int totalFormulasToAdd = 0)
        {
            // The busy text shows totalFormulasToAdd; with the default 0 no progress percent is
            // reported either.
            ReportBusy(string.Format(Strings.InsertingXFormulasColorAndProducts, totalFormulasToAdd));
            using (var connection = Open())
            {
                // Every formula written by this overload is allowed in all can sizes of the
                // database.
                List<int> allCanSizeIds = CanSizeIds(connection).Select(c => c.CanId).ToList();
                int added = 0;
                foreach (IColorItem colorItem in colorItems)
                {
                    // The colour is written before its formulas are looked up, so colours without
                    // formulas still get a row, in the collection named after the database.
                    int colorId = AddColor(connection, colorItem.Name, colorItem.Number, database.Name, null, colorItem.Reflectances);
                    IList<Formula> formulas;
                    if (!allFormulas.TryGetValue(colorItem, out formulas))
                    {
                        continue;
                    }
                    // ProductLineIndex counts the formulas of one colour from 0.
                    int index = 0;
                    foreach (Formula formula in formulas)
                    {
                        var options = new List<string> { formula.Option1, formula.Option2, formula.Option3 }.Where(o => !string.IsNullOrEmpty(o)).ToList();
                        string productName = ProductNameFor(productOptions, productNames, options, formula.ProductLine);
                        // The base name doubles as display name, and no calset is stored.
                        int productLineId = ProductLineId(connection, BaseId(connection, formula.BaseName, formula.BaseName, null), options, productName);
                        AddFormula(connection, colorId, productLineId, index++, CanSizeId(connection, formula.CanSize), formula.MessageID, allCanSizeIds, formula.PigmentQuantities);
                        ReportProgress(++added, totalFormulasToAdd);
                    }
                }
            }
        }

        private static string ProductNameFor(List<SoldaTix.ProductOptions.ProductOptions> productOptions, IProductNames productNames, IList<string> options, string productLine)
        {
            string name = null;
            // productNames is asked only when there are options.
            if (productNames != null && options.Count > 0)
            {
                name = productNames.GetProductNameFor(options);
            }
            if (string.IsNullOrEmpty(name) && productOptions != null)
            {
                // With no options Option1 must equal ""; otherwise each present option must match,
                // so with one option only Option1 is compared and the first such entry wins.
                var match = productOptions.FirstOrDefault(p => p.Option1 == (options.Count > 0 ? options[0] : "") &&
                                                               (options.Count < 2 || p.Option2 == options[1]) &&
                                                               (options.Count < 3 || p.Option3 == options[2]));
                name = match == null ? null : match.ProductName;
            }
            // The product line stands in when neither source gives a non-empty name.
            return string.IsNullOrEmpty(name) ? productLine : name;
        }

        /// <summary>
        /// The colours of a fandeck with their reflectances, in the fandeck's own collection.
        /// </summary>
        public void AddFandeckColors(IDatabase database, IList<FandeckColor> fandeckColors)
        {
            ReportBusy(string.Format(Strings.InsertingXColors, fandeckColors.Count));
            using (var connection = Open())
            {
                for (int i = 0; i < fandeckColors.Count; i++)
                {
                    FandeckColor color = fandeckColors[i];
                    // Fandeck colours go into the collection named after the database, with no
                    // barcode.
                    AddColor(connection, color.Name, color.Number, database.Name, null, color.GetReflectanceSet());
                    ReportProgress(i + 1, fandeckColors.Count);
                }
            }
        }

        public int AddUPCSet(string setName, bool isDefault)
        {
            using (var connection = Open())
            {
                // The new set's id is returned so that AddUPCValues can write it with each
                // barcode.
                int setId = NextId(connection, "UPCSET", "SetId");
                Execute(connection, "INSERT INTO UPCSET (SetId, SetName, IsDefault) VALUES (@SetId, @SetName, @IsDefault)",
                        "@SetId", setId, "@SetName", setName, "@IsDefault", isDefault ? "Y" : "N");
                return setId;
            }
        }

        /// <summary>
        /// Writes one UPCVALUES row per barcode: options and base name find the product line, the
        /// can size is stored as its index.
        /// </summary>
        private void AddUPCValues(int setId, IEnumerable<Tuple<IList<string>, string, int, string>> barcodes)
        {
            using (var connection = Open())
            {
                foreach (var barcode in barcodes)
                {
                    // Item1 is the options, Item2 the base name, Item3 the can size index and
                    // Item4 the barcode.
                    object productLineId = FindProductLineId(connection, barcode.Item1, barcode.Item2);
                    if (productLineId == null)
                    {
                        // A barcode whose base and options match no product line is logged and
                        // skipped, and the rest still go in.
                        Log.Warn(string.Format("No product line for base [{0}] and options [{1}]; barcode [{2}] skipped", barcode.Item2, string.Join(",", barcode.Item1), barcode.Item4));
                        continue;
                    }
                    Execute(connection, "INSERT INTO UPCVALUES (SetId, ProductId, CanSize, UPCCode) VALUES (@SetId, @ProductId, @CanSize, @UPCCode)",
                            "@SetId", setId, "@ProductId", productLineId, "@CanSize", barcode.Item3, "@UPCCode", barcode.Item4);
                }
            }
        }

        private static object FindProductLineId(SqlConnection connection, IList<string> options, string baseName)
        {
            string sql = "SELECT PRODUCTLINES.ProductLineId FROM PRODUCTLINES INNER JOIN BASES ON PRODUCTLINES.BaseId = BASES.BaseId WHERE BASES.BaseName = @BaseName";
            var args = new List<object> { "@BaseName", baseName };
            // Only the first four options, and only non-empty ones, narrow the match; a blank
            // option leaves that column unfiltered.
            for (int i = 0; i < options.Count && i < 4; i++)
            {
                if (!string.IsNullOrEmpty(options[i]))
                {
                    sql += string.Format(" AND PRODUCTLINES.Option{0} = @Option{0}", i + 1);
                    args.Add("@Option" + (i + 1));
                    args.Add(options[i]);
                }
            }
            // When several product lines match, the scalar is the first row returned;
            // ExecuteScalar gives null for no row, and DBNull is also turned into null.
            object id = Scalar(connection, sql, args.ToArray());
            return id == DBNull.Value ? null : id;
        }

        /// <summary>
        /// The barcodes of the database folder's BaseBarcodes.xml (options: use type, sheen,
        /// product), when it has one.
        /// </summary>
        public void AddUPCValuesFromBaseBarcodesXml(int setId, IDatabase database)
        {
            string file = System.IO.Path.Combine(database.Path, BaseBarcodesXmlFile);
            // Without the file nothing is written and no error is raised.
            if (!System.IO.File.Exists(file))
            {
                return;
            }
            var reader = new BaseBarcodeReader(System.IO.File.ReadAllText(file));
            // Options are use type, sheen and product; CanSizeIndex must be integer text, or
            // int.Parse throws.
            AddUPCValues(setId, reader.GetBarcodes().Select(b =>
                Tuple.Create((IList<string>)new List<string> { b.UseType, b.Sheen, b.Product }, b.BaseName, int.Parse(b.CanSizeIndex), b.Barcode)));
        }

        /// <summary>
        /// Each barcode column of the converter's barcode data is a set; the first is the default.
        /// </summary>
        public void AddUPCs(IMatchriteDatabaseConverterData matchriteDatabaseConverterData)
        {
            // Without barcode data nothing is written, not even a set.
            if (matchriteDatabaseConverterData.BaseBarcodeCsvData == null)
            {
                return;
            }
            var data = matchriteDatabaseConverterData.BaseBarcodeCsvData.ToList();
            var canNames = matchriteDatabaseConverterData.CanSizesList.Select(c => c.Name).ToList();
            // Set names in order of first appearance, each becoming one UPCSET row.
            foreach (string setName in data.SelectMany(d => d.UPC.Keys).Distinct().ToList())
            {
                // The set named by the first key of the first row is the default; all others are
                // not.
                int setId = AddUPCSet(setName, setName == data.SelectMany(d => d.UPC.Keys).First());
                // Rows with no or an empty barcode for this set are skipped; the can size index is
                // the name's position in the converter's can sizes, -1 when it is not there.
                AddUPCValues(setId, data.Where(d => d.UPC.ContainsKey(setName) && !string.IsNullOrEmpty(d.UPC[setName])).Select(d =>
                    Tuple.Create((IList<string>)new List<string> { d.Menu1, d.Menu2, d.Menu3, d.Menu4 }, d.BaseID, canNames.IndexOf(d.CanSizeName), d.UPC[setName])));
            }
        }

        public void AddColorants(IEnumerable<ColorantValue> colorantValues)
        {
            using (var connection = Open())
            {
                foreach (ColorantValue colorant in colorantValues)
                {
                    // ARGB is parsed by ColorTranslator.FromHtml, so "#FF8000" gives R 255, G 128,
                    // B 0; colorants already cached or in the table are left as they are.
                    ColorantId(connection, colorant.ColorantId, System.Drawing.ColorTranslator.FromHtml(colorant.ARGB));
                }
            }
        }

        public void AddFormulationInfoFiles(string databasePath, Dictionary<string, string> ifsFiles)
        {
            // A null dictionary writes nothing.
            if (ifsFiles == null)
            {
                return;
            }
            using (var connection = Open())
            {
                foreach (var file in ifsFiles)
                {
                    // Deleting first makes a file of the same name replace the stored one instead
                    // of adding a second row.
                    Execute(connection, "DELETE FROM FORMULATIONINFOFILES WHERE Filename = @Filename", "@Filename", file.Key);
                    Execute(connection, "INSERT INTO FORMULATIONINFOFILES (Filename, FileContents) VALUES (@Filename, @FileContents)",
                            "@Filename", file.Key, "@FileContents", file.Value);
                }
            }
        }

        /// <summary>
        /// Product lines and bases of the converted paint line, without formulas, so a paint line
        /// used only for formulation still lists its products; the product names are collected as
        /// they are written.
        /// </summary>
        public void AddFormulaLinkingRows(IMatchriteDatabaseConverterData matchriteDatabaseConverterData, IProductNamesSQL productNames)
        {
            using (var connection = Open())
            {
                foreach (var item in matchriteDatabaseConverterData.MatchriteDatabaseColors)
                {
                    var formulaColorItem = item.FormulaColorItem;
                    // Same options, product name and calset rules as the converter AddFormulas, so
                    // within one instance both reach the same base and product line rows.
                    List<string> options = OptionsOf(formulaColorItem);
                    string productName = ProductNameOf(formulaColorItem, options);
                    ProductLineId(connection, BaseId(connection, formulaColorItem.BaseIdentifierName, formulaColorItem.BaseDisplayName, CalsetNameOf(formulaColorItem)), options, productName);
                    productNames.AddProductOption(Pad(options), productName);
                }
            }
        }

        private static List<string> OptionsOf(IFormulaColorItem item)
        {
            // Empty options are dropped, so later ones move up a slot.
            return new List<string> { item.Option1Value, item.Option2Value, item.Option3Value, item.Option4Value }.Where(o => !string.IsNullOrEmpty(o)).ToList();
        }

        private static List<string> Pad(List<string> options)
        {
            var padded = new List<string>(options);
            // Product option lists get at least three entries; a fourth option is kept.
            while (padded.Count < 3)
            {
                padded.Add("");
            }
            return padded;
        }

        private static string ProductNameOf(IFormulaColorItem item, List<string> options)
        {
            string product = item.ColorCollectionItem == null ? null : item.ColorCollectionItem.Product;
            // Without a collection item or a product, the options joined by spaces stand in, e.g.
            // "Interior Flat".
            return string.IsNullOrEmpty(product) ? string.Join(" ", options) : product;
        }

        private static string CalsetNameOf(IFormulaColorItem item)
        {
            // The calset stored on a base is the colorant file of the item's formulation info,
            // null when there is none.
            return item.FormulaFormulationInfo == null ? null : item.FormulaFormulationInfo.ColorantFile;
        }

        /// <summary>
        /// Colours and formulas of converter data: each item is a colour with one formula, mixed
        /// in its native can size and allowed in the can sizes its bit mask names (bit i = i-th can
        /// size of the database).
        /// </summary>
        public bool AddFormulas(IMatchriteDatabaseConverterData matchriteDatabaseConverterData, IProductNamesCollector productOptions, IDatabase databaseToAdd)
        {
            var items = matchriteDatabaseConverterData.MatchriteDatabaseColors;
            ReportBusy(string.Format(Strings.InsertingXFormulasColorAndProducts, items.Count));
            using (var connection = Open())
            {
                List<CanNameId2> canSizeIds = CanSizeIds(connection);
                // Colours are merged within this call by name and number; the control character
                // between them keeps name "A" with number "BC" apart from name "AB" with number
                // "C".
                var colorIds = new Dictionary<string, int>();
                for (int i = 0; i < items.Count; i++)
                {
                    var formulaColorItem = items[i].FormulaColorItem;
                    var colorCollectionItem = formulaColorItem.ColorCollectionItem;
                    string colorKey = colorCollectionItem.Name + "\u0001" + colorCollectionItem.Number;
                    int colorId;
                    if (!colorIds.TryGetValue(colorKey, out colorId))
                    {
                        IReflectanceSet reflectances = formulaColorItem.FormulaFormulationInfo == null ? null : formulaColorItem.FormulaFormulationInfo.ReflectanceSet;
                        // The first item of a colour decides its collection, barcode and
                        // reflectances.
                        colorId = AddColor(connection, colorCollectionItem.Name, colorCollectionItem.Number, colorCollectionItem.ColorCollection, formulaColorItem.BaseBarcode, reflectances);
                        colorIds[colorKey] = colorId;
                    }
                    List<string> options = OptionsOf(formulaColorItem);
                    string productName = ProductNameOf(formulaColorItem, options);
                    int productLineId = ProductLineId(connection, BaseId(connection, formulaColorItem.BaseIdentifierName, formulaColorItem.BaseDisplayName, CalsetNameOf(formulaColorItem)), options, productName);
                    productOptions.AddProductOption(Pad(options), productName);
                    long mask = items[i].CanSizeBitMask;
                    // Bit n of the mask selects entry n of the CanIndex-ordered list: mask 5,
                    // binary 101, allows the first and third can sizes; bits past the list's end
                    // select nothing.
                    var allowed = canSizeIds.Where((c, bit) => (mask & (1L << bit)) != 0).Select(c => c.CanId).ToList();
                    // The native can size is matched by name, else the first can size of the
                    // database is used.
                    CanNameId2 native = canSizeIds.FirstOrDefault(c => c.CanName == formulaColorItem.CanSize) ?? canSizeIds.FirstOrDefault();
                    if (native == null)
                    {
                        throw new ApplicationException("The database has no can sizes; add them before the formulas");
                    }
                    // An empty mask still allows the native can size.
                    if (allowed.Count == 0)
                    {
                        allowed.Add(native.CanId);
                    }
                    // ProductLineIndex is the item's position in the whole list, not within its
                    // colour, and no message is stored.
                    AddFormula(connection, colorId, productLineId, i, native.CanId, 0, allowed, formulaColorItem.PigmentQuantityList);
                    ReportProgress(i + 1, items.Count);
                }
            }
            return true;
        }
    }
}
