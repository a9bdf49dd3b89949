/*
 * Reads and writes a SQL Server customer-files database of customers, formulas, colors, can sizes,
 * colorants and reflectances, using typed DataSet table adapters and direct SqlCommand queries.
 * Every operation takes its connection string from the ConnectionString property, which starts
 * from the application settings, may swap "localhost" for a connected server name, prefers a
 * "/sqlconnect" command-line argument, and appends pooling and timeout options. One CustomerFiles
 * dataset is kept as a field, and the customer, all-formula and by-date formula loads fill it, so
 * their rows stay in memory between calls. Other methods work on a CustomerFiles the caller passes
 * in, or on a new one they create. New formulas are inserted through FormulaAdder and removed
 * through FormulaDelete, and stored rows are turned back into formula items by
 * CustomerFileToFormulaItemCreator, which gets this object so it can call back into it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using Wombat;
using Wombat.CustomerFiles;
using SoldaTix;
using SoldaTix.BaseBarcode;
using SoldaTix.CanSizes;
using SoldaTix.Paint;
using SoldaTix.ProductOptions;
using SoldaTix.Utility;
using WombatDao.CustomerFiles.CustomerFilesTableAdapters;
using WombatLegacy.Printer;
using log4net;
using Wombat.Dao.CustomerFiles;
using System.Drawing;
using Colorant = SoldaTix.Colorant;

namespace WombatDao.CustomerFiles
{
    /// <summary>
    /// Serves both the customer-files DAO interface and the customer-file info interface from one
    /// connection-string source and one shared dataset.
    /// </summary>
    internal class CustomerFilesDao : ICustomerFilesDao, ICustomerFileInfo
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(CustomerFilesDao));
        private readonly IWombatDao _wombatDao;
        /// <summary>
        /// Cached connection string without the pooling and timeout suffix. UpdateConnectedServer
        /// empties it so the next ConnectionString read works it out again.
        /// </summary>
        private string _connectString;
        /// <summary>
        /// Shared dataset. GetAllCustomers and GetAllFormulas return tables that belong to it,
        /// AddNewCustomer adds rows to it, and DeleteCustomerFormulasBeforeDate refills its FORMULA
        /// table. A caller holding one of these tables therefore sees later changes.
        /// </summary>
        private readonly CustomerFiles _customerFiles = new CustomerFiles();
        private readonly IPaintLineFactory _paintLineFactory;
        /// <summary>
        /// Server name put in place of "localhost" in the settings string. Null or empty leaves the
        /// settings string as it is.
        /// </summary>
        private string _connectedServer;

        public CustomerFilesDao( IWombatDao wombatDao, IPaintLineFactory paintLineFactory, string connectedServer)
        {
            _wombatDao = wombatDao;
            _paintLineFactory = paintLineFactory;
            _connectedServer = connectedServer;
        }

        /// <summary>
        /// Builds the new row in the shared CUSTOMER table with a client-generated Guid, gives both
        /// dates the same timestamp, and saves it at once. The returned row is the live row in that
        /// table.
        /// </summary>
        public CustomerFiles.CUSTOMERRow AddNewCustomer(string lastName, string firstName, string phoneNumber)
        {
            CustomerFiles.CUSTOMERRow newCustomerRow = _customerFiles.CUSTOMER.NewCUSTOMERRow();
            newCustomerRow.LASTNAME = lastName;
            newCustomerRow.FIRSTNAME = firstName;
            newCustomerRow.PHONENUMBER = phoneNumber;
            var now = DateTime.Now;
            newCustomerRow.CREATIONDATE = now;
            newCustomerRow.IMPORTDATE = now;

            newCustomerRow.CUSTOMERID = Guid.NewGuid();

            _customerFiles.CUSTOMER.AddCUSTOMERRow(newCustomerRow);

            using (var customerTableAdapter = new CUSTOMERTableAdapter())
            {
                customerTableAdapter.Connection.ConnectionString = ConnectionString;
                customerTableAdapter.Connection.Open();
                // Update on the dataset sends every pending change in the shared CUSTOMER table,
                // not only this new row. That includes edits that have not yet gone through
                // UpdateCustomers.
                customerTableAdapter.Update(_customerFiles); 
            }

            return newCustomerRow;
        }

        /// <summary>
        /// Same flow as the three-argument overload, but also sets contractor, address and email.
        /// The recordindex parameter is not written to the row.
        /// </summary>
        public CustomerFiles.CUSTOMERRow AddNewCustomer(string lastName, string firstName, string phoneNumber, 
            string contractor, string citystatezip, string street, string email,string recordindex)
        {
            CustomerFiles.CUSTOMERRow newCustomerRow = _customerFiles.CUSTOMER.NewCUSTOMERRow();
            newCustomerRow.LASTNAME = lastName;
            newCustomerRow.FIRSTNAME = firstName;
            newCustomerRow.PHONENUMBER = phoneNumber;
            // A null contractor leaves the column unset. "0" gives false, and any other text, such
            // as "1", gives true.
            if (contractor != null) newCustomerRow.CONTRACTOR = !contractor.Equals("0");
            newCustomerRow.CITYSTATEZIP = citystatezip;
            newCustomerRow.STREET = street;
            newCustomerRow.EMAIL = email;
            var now = DateTime.Now;
            newCustomerRow.CREATIONDATE = now;
            newCustomerRow.IMPORTDATE = now;

            newCustomerRow.CUSTOMERID = Guid.NewGuid();

            _customerFiles.CUSTOMER.AddCUSTOMERRow(newCustomerRow);

            using (var customerTableAdapter = new CUSTOMERTableAdapter())
            {
                customerTableAdapter.Connection.ConnectionString = ConnectionString;
                customerTableAdapter.Connection.Open();
                customerTableAdapter.Update(_customerFiles);
            }

            return newCustomerRow;
        }

        /// <summary>
        /// Worked example: a settings value "Data Source=localhost;..." with connected server
        /// "SHOP1" becomes "Data Source=SHOP1;...". If no cache and no "/sqlconnect" argument
        /// exist, the result is "Data Source=SHOP1;...;pooling=false;Connect Timeout=600".
        /// </summary>
        public string ConnectionString
        {
            get
            {
                string connectionString = Properties.Settings.Default.ConnectionString;

                if (!string.IsNullOrEmpty(_connectedServer))
                {

                    // The check needs "=localhost", but Replace then changes every "localhost" in
                    // the string.
                    if (connectionString.Contains("=localhost"))
                    {
                        connectionString = connectionString.Replace("localhost", _connectedServer);
                    }
                }
               
                // Runs on the first read and again after UpdateConnectedServer has emptied the
                // cache.
                if (StringUtils.IsEmpty(_connectString))
                {
                    // Only the first argument containing "/sqlconnect" counts. The cache takes
                    // whatever StringUtils.After returns for that argument and marker.
                    foreach (string arg in Environment.GetCommandLineArgs().Where(str => str.Contains("/sqlconnect")))
                    {
                        _connectString = StringUtils.After(arg, "/sqlconnect");
                        break;
                    }

                    if (StringUtils.IsEmpty(_connectString))
                    {
                        _connectString = connectionString;
                    }
                }
                else if (!Environment.GetCommandLineArgs().Any(str => str.Contains("/sqlconnect")))
                {
                    // Once a value is cached, each later read replaces it with the
                    // settings-derived string unless a "/sqlconnect" argument was given.
                    _connectString = connectionString;
                }

                // The suffix is added to the cached value on each read, so it never piles up.
                // pooling=false makes every Open create a new physical connection, and the connect
                // timeout is 600 seconds.
                return string.Format("{0};pooling=false;Connect Timeout=600", _connectString);
            }
        }

        /// <summary>
        /// Reloads every customer from the database and looks for the customer's Guid. It returns
        /// that same Guid when a row exists and Guid.Empty otherwise, so in practice it is an
        /// existence check.
        /// </summary>
        public Guid GetCustomerIDForCustomer(ICustomer customer)
        {
            var customerRows = GetAllCustomers().Where(c => c.CUSTOMERID == customer.Guid);
            if (!customerRows.Any())
                return Guid.Empty;
            return customerRows.First().CUSTOMERID;
        }

        /// <summary>
        /// Saves pending changes in the shared CUSTOMER table, such as edits made to rows returned
        /// by GetAllCustomers.
        /// </summary>
        public void UpdateCustomers()
        {
            using (var customerTableAdapter = new CUSTOMERTableAdapter())
            {
                customerTableAdapter.Connection.ConnectionString = ConnectionString;
                customerTableAdapter.Connection.Open();
                customerTableAdapter.Update(_customerFiles.CUSTOMER);
            }

            // Marks the rows unchanged after the save, so a later Update does not send them again.
            _customerFiles.CUSTOMER.AcceptChanges();
        }

        /// <summary>
        /// Applies the FORMULA adapter's update to a row of the customer formula view, then accepts
        /// the row's changes so it is not sent again.
        /// </summary>
        public void UpdateFormulas(CustomerFiles.CustomerFormulaViewRow customerFormulaViewRow)
        {
            using (var formulaTableAdapter = new FORMULATableAdapter())
            {
                formulaTableAdapter.Connection.ConnectionString = ConnectionString;
                formulaTableAdapter.Connection.Open();
                formulaTableAdapter.Update(customerFormulaViewRow);
            }

            customerFormulaViewRow.AcceptChanges();
        }

        /// <summary>
        /// The connection is handed to FormulaDelete unopened and is disposed once the delete
        /// finishes.
        /// </summary>
        public void DeleteFormula(Guid formulaID)
        {
            using (var connection = new SqlConnection())
            {
                connection.ConnectionString = ConnectionString;
                using (var deleter = new FormulaDelete(connection, formulaID))
                {
                    deleter.DeleteFormula();
                }
            }
        }

        /// <summary>
        /// Returns the field's own table rather than a copy, so a later call refills the same
        /// object the caller already holds.
        /// </summary>
        public CustomerFiles.FORMULAWithCustomerIDDataTable GetAllFormulas()
        {
            using (var adapter = new FORMULAWithCustomerIDTableAdapter())
            {
                adapter.Connection.ConnectionString = ConnectionString;
                adapter.Connection.Open();
                adapter.Fill(_customerFiles.FORMULAWithCustomerID);
            }

            return _customerFiles.FORMULAWithCustomerID;
        }

        /// <summary>
        /// Returns a new table that is not attached to the shared dataset.
        /// </summary>
        public CustomerFiles.AVAILABLECANSIZESDataTable GetAllAvailableCansForProductID(Guid productID)
        {
            using (var canSizeTableAdapter = new AVAILABLECANSIZESTableAdapter())
            {
                canSizeTableAdapter.Connection.ConnectionString = ConnectionString;
                canSizeTableAdapter.Connection.Open();
                return canSizeTableAdapter.GetDataByProductID(productID);
            }
        }

        /// <summary>
        /// The connection is not opened here. The adapter's GetData opens and closes it around the
        /// query.
        /// </summary>
        public IList<ICanSize> GetCansizesForFormula(Guid formulaID)
        {
            using (var canSizeViewTableAdapter = new CanSizeViewTableAdapter())
            {
                canSizeViewTableAdapter.Connection.ConnectionString = ConnectionString;

                var canSizeViewRows = canSizeViewTableAdapter.GetDataByFormulaId(formulaID);
                var canSizes = new List<ICanSize>();

                foreach (CustomerFiles.CanSizeViewRow cs in canSizeViewRows)
                {
                    string name = cs.CANSIZE;
                    float baseAmount = (float)cs.BASEAMT;

                    // When the row's own can size name is empty, both name and base amount come
                    // from the joined CanSize columns. Example: CANSIZE "" and CanSizeCanSize "1
                    // GAL" give a can named "1 GAL" with CanSizeBaseAmt as its amount.
                    if (string.IsNullOrEmpty(name))
                    {
                        name = cs.CanSizeCanSize;
                        baseAmount = (float)cs.CanSizeBaseAmt;
                    }

                    // The same name fills both name arguments, and the barcode comes from the row
                    // whatever name was chosen.
                    var csize = new CanSize(name, name, baseAmount, 0) {BaseBarCode = cs.BARCODE};
                    canSizes.Add(csize);
                }

                return canSizes;
            }
        }

        /// <summary>
        /// If the adapter's connection fails to open, UpdateSqlServerPassword opens a separate
        /// connection with the same string. If that also fails, its exception goes to the caller.
        /// If it succeeds, Fill opens the still-closed adapter connection itself.
        /// </summary>
        public CustomerFiles.CUSTOMERDataTable GetAllCustomers()
        {
            using (var customerTableAdapter = new CUSTOMERTableAdapter())
            {
                customerTableAdapter.Connection.ConnectionString = ConnectionString;
                try
                {
                    customerTableAdapter.Connection.Open();
                }
                catch (Exception)
                {
                    UpdateSqlServerPassword();
                }

                try
                {
                    // Fill errors are logged and rethrown unchanged. This uses the shared CUSTOMER
                    // table, so the returned table is the field's instance.
                    customerTableAdapter.Fill(_customerFiles.CUSTOMER);
                }
                catch (Exception ex)
                {
                    Log.Error("Unable to load customers", ex);
                    throw;
                }
            }
            return _customerFiles.CUSTOMER;
        }

        /// <summary>
        /// Only reads ConnectionString and opens and closes a throwaway connection. It changes no
        /// state here, and any open failure propagates.
        /// </summary>
        private void UpdateSqlServerPassword()
        {
            string currentConnection = ConnectionString;
           
            using (var con = new SqlConnection(currentConnection))
            {
                con.Open();
                con.Close();
            }
        }

        /// <summary>
        /// Fills the caller's COLOR table with the row whose color ID is passed. The formula ID in
        /// the name is not what gets matched.
        /// </summary>
        public void GetColorForFormulaId(Guid colorId, CustomerFiles customerFiles)
        {
            using (var colorTableAdapter = new COLORTableAdapter())
            {
                colorTableAdapter.Connection.ConnectionString = ConnectionString;
                colorTableAdapter.Connection.Open();
                colorTableAdapter.FillByColorID(customerFiles.COLOR, colorId);
            }
        }

        /// <summary>
        /// The pattern goes to the adapter query unchanged. Unlike GetAllFormulasWithFormulaCode,
        /// no "%" is added here, so the caller supplies any wildcards.
        /// </summary>
        public CustomerFiles.FORMULADataTable FindFormulaCodesLike(string formulaCode)
        {
            using (var formulaTableAdapter = new FORMULATableAdapter())
            {
                formulaTableAdapter.Connection.ConnectionString = ConnectionString;
                formulaTableAdapter.Connection.Open();
                CustomerFiles.FORMULADataTable candidates = formulaTableAdapter.GetDataByFormulaCodeLike(formulaCode);
                return candidates;
            }
        }

        /// <summary>
        /// Returns a new table of the customers the adapter query links to the formula.
        /// GetCustomerIDForFormulaID takes only the first of them.
        /// </summary>
        public CustomerFiles.CUSTOMERDataTable GetCustomerForFormulaID(Guid formulaid)
        {
            using (var customerTableAdapter = new CUSTOMERTableAdapter())
            {
                customerTableAdapter.Connection.ConnectionString = ConnectionString;
                customerTableAdapter.Connection.Open();
                CustomerFiles.CUSTOMERDataTable customers = customerTableAdapter.GetDataByFormulaID(formulaid);
                return customers;
            }
        }

        /// <summary>
        /// Guid.Empty returns null without touching the database. Any other ID reloads all
        /// customers before searching, so each call does a full customer query.
        /// </summary>
        public CustomerFiles.CUSTOMERRow GetCustomerForCustomerID(Guid customerID)
        {
            if (customerID == Guid.Empty)
                return null;

            IEnumerable<CustomerFiles.CUSTOMERRow> customersRow = GetAllCustomers().Where(c => c.CUSTOMERID == customerID);
            if (!customersRow.Any()) 
                return null;

            return customersRow.First();
        }

        /// <summary>
        /// ClearBeforeFill empties the caller's CustomerFormulaView first, so afterwards it holds
        /// only this customer's formulas.
        /// </summary>
        public void GetFormulasForCustomer(Guid customerID, CustomerFiles customerFiles)
        {
            using (
                var customerFormulaViewTableAdapter = new CustomerFormulaViewTableAdapter() { ClearBeforeFill = true })
            {
                customerFormulaViewTableAdapter.Connection.ConnectionString = ConnectionString;
                customerFormulaViewTableAdapter.Connection.Open();
                customerFormulaViewTableAdapter.FillByCustomerId(customerFiles.CustomerFormulaView, customerID);
                customerFormulaViewTableAdapter.Connection.Close();
            }
        }

        /// <summary>
        /// Each read opens a new connection and runs COUNT(*). The boxed int from ExecuteScalar is
        /// unboxed directly.
        /// </summary>
        public int NumberOfCustomers
        {
            get {
                using (var connection = new SqlConnection())
                {
                    connection.ConnectionString = ConnectionString;
                    connection.Open();
                    using (var command = new SqlCommand("Select Count(*) from Customer", connection))
                        return (int) command.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// Same as NumberOfCustomers, but counts the Formula table.
        /// </summary>
        public int NumberOfFormulas
        {
            get
            {
                using (var connection = new SqlConnection())
                {
                    connection.ConnectionString = ConnectionString;
                    connection.Open();
                    using (var command = new SqlCommand("Select Count(*) from Formula", connection))
                        return (int)command.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// Converts through the row's formula ID, so this behaves the same as the Guid overload.
        /// </summary>
        public IFormulaColorItem GetFormula(CustomerFiles.CustomerFormulaViewRow formula, CustomerFiles customerFiles)
        {
            return new CustomerFileToFormulaItemCreator(this).GetFormula(formula.FORMULAID, customerFiles);
        }

        /// <summary>
        /// Emptying the cache makes the next ConnectionString read look at the command line and
        /// settings again, this time with the new server.
        /// </summary>
        public void UpdateConnectedServer(string connectedServer)
        {
            _connectedServer = connectedServer;
            _connectString = "";
        }

        public IFormulaColorItem GetFormula(Guid formulaID, CustomerFiles customerFiles)
        {
            var custid = GetCustomerIDForFormulaID(formulaID);
            // The creator gets this DAO so it can read the formula's related records through the
            // methods of this class.
            return new CustomerFileToFormulaItemCreator(this).GetFormula(formulaID, customerFiles);
        }

        /// <summary>
        /// Returns the first linked customer's ID, or Guid.Empty when the formula has no customer.
        /// </summary>
        private Guid GetCustomerIDForFormulaID(Guid formulaID)
        {
            var possibleCustomerRows = GetCustomerForFormulaID(formulaID);
            if (!possibleCustomerRows.Any())
                return Guid.Empty;
            return possibleCustomerRows.First().CUSTOMERID;
        }

        /// <summary>
        /// Reads the ALLCOLORANTS rows for the formula, builds an opaque color from R, G and B,
        /// sorts by PIGMENTID with the default string comparer, and wraps each row as a Colorant.
        /// </summary>
        public List<IColorant> GetColorantsForFormula(Guid formulaID)
        {
            var colorants = new List<IColorant>();
            using (var adapter = new ALLCOLORANTSTableAdapter())
            {
                adapter.Connection.ConnectionString = ConnectionString;
                var formulaRows = adapter.GetDataByFormulaID(formulaID);
                // ColorTranslator.ToHtml gives "#RRGGBB" for colors made by FromArgb. For example,
                // R 255, G 0, B 0 becomes "#FF0000".
                colorants.AddRange(formulaRows
                                       .Select((t, i) => formulaRows.Rows[i] as CustomerFiles.ALLCOLORANTSRow)
                                       .Select(colorantRow => new {colorantRow, color = Color.FromArgb(colorantRow.R, colorantRow.G, colorantRow.B)})
                                       .OrderBy(tuple => tuple.colorantRow.PIGMENTID)
                                       .Select(tuple => new Colorant(tuple.colorantRow.PIGMENTID, tuple.color, ColorTranslator.ToHtml(tuple.color))));
            }

            return colorants;
        }

        /// <summary>
        /// True when at least one ALLCOLORANTS row exists for the formula. Only the first row is
        /// checked.
        /// </summary>
        public bool IsSavedDatabaseInstalledForFormula(Guid formulaId)
        {
            using (var tableAdapter = new ALLCOLORANTSTableAdapter())
            {
                tableAdapter.Connection.ConnectionString = ConnectionString;
                return tableAdapter.GetDataByFormulaID(formulaId).FirstOrDefault() != null;
            }
        }

        /// <summary>
        /// Writes one ALLCOLORANTS row per entry of colorantList, tagged with the part number and
        /// version. A null part number or version writes nothing.
        /// </summary>
        public void AddColorantsToDatabase(List<IColorant> colorants, string colorCollectionPartNumber, List<IColorant> colorantList, string partNumber, string version)
        {
            if (partNumber == null) return;
            if (version == null) return;

            // If any row already exists for this part and version, nothing is added, so each pair
            // is stored only once.
            if (IsAllColorantsExistForPartAndVersion(partNumber, version))
                return;

            // This local dataset hides the field, so these rows never enter the shared dataset.
            var _customerFiles = new CustomerFiles();
            Log.Info("MaxLength of CustomerFiles.ALLCOLORANTS.PIGMENTID is " + _customerFiles.ALLCOLORANTS.PIGMENTIDColumn.MaxLength);
            foreach (var colorant in colorantList)
            {
                CustomerFiles.ALLCOLORANTSRow allColorantsRow = _customerFiles.ALLCOLORANTS.NewALLCOLORANTSRow();
                allColorantsRow.ColorantID = Guid.NewGuid();
                allColorantsRow.DATABASEPARTNUMBER = partNumber;
                allColorantsRow.DATABASEVERSIONNUMBER = version;
                // IDs longer than the column's MaxLength are cut to MaxLength minus one
                // characters. For example, with MaxLength 10 a 12-character ID keeps its first 9
                // characters.
                allColorantsRow.PIGMENTID = colorant.ID.Length > _customerFiles.ALLCOLORANTS.PIGMENTIDColumn.MaxLength ? colorant.ID.Substring(0, _customerFiles.ALLCOLORANTS.PIGMENTIDColumn.MaxLength - 1) : colorant.ID;
                // The ARGB text is parsed as HTML color notation. For example, "#FF8000" gives R
                // 255, G 128, B 0, and any alpha is not stored.
                Color c = ColorTranslator.FromHtml(colorant.ARGB);
                allColorantsRow.R = c.R;
                allColorantsRow.G = c.G;
                allColorantsRow.B = c.B;
                _customerFiles.ALLCOLORANTS.AddALLCOLORANTSRow(allColorantsRow);
            }
            using (var allColorantsTableAdapter = new ALLCOLORANTSTableAdapter())
            {
                allColorantsTableAdapter.Connection.ConnectionString = ConnectionString;
                // The adapter opens its own connection for the inserts.
                allColorantsTableAdapter.Update(_customerFiles);
            }
        }

        /// <summary>
        /// Parameterized count of ALLCOLORANTS rows for the part and version. Any count above zero
        /// means the colorants are already stored.
        /// </summary>
        private bool IsAllColorantsExistForPartAndVersion(string partNumber, string version)
        {
            using (var scon = new SqlConnection(ConnectionString))
            {
                scon.Open();
                var c = new SqlCommand("Select count(*) from AllColorants where DatabasePartNumber = @DatabasePartNumber and DatabaseVersionNumber = @DatabaseVersionNumber", scon);
                c.Parameters.AddWithValue("DatabasePartNumber", partNumber);
                c.Parameters.AddWithValue("DatabaseVersionNumber", version);
                return ((int) c.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Finds the paint database by the item's part number. When none is found, the barcode
        /// reader and option categories stay null and the formula is still added.
        /// </summary>
        public CustomerFiles.FORMULARow AddFormula(IFormulaColorItem formulaColorItem, IAvailableCanSizes availableCanSizes, Guid customerID, bool autoFormula, string databasePartNumber, string databaseVersion)
        {
            IDatabase db = _paintLineFactory.FindDatabaseForID(formulaColorItem.ColorCollectionItem.PaintDatabasePartNumber);
            IBaseBarcodeReader baseBarcodeReader = null;
            IPaintDatabaseDao paintDatabaseDao = null;

            if (db != null)
            {
                baseBarcodeReader = _wombatDao.GetBaseBarcodeReader(db);
                paintDatabaseDao = _wombatDao.PaintDatabaseDaoForDatabase(db);
            }

            List<Category> catWords = null;

            // Option categories are loaded only for databases that are not Waybase and that have a
            // paint database DAO.
            if (db != null && db.Type != EDatabaseType.Waybase)
            {
                if (paintDatabaseDao != null)
                {
                    catWords = paintDatabaseDao.GetOptionCategoriesForDatabase(db);
                }
            }

            // FormulaAdder does the insert using a copy of the current connection string and this
            // object. The method returns the row that FormulaAdder exposes as NewFormulaID.
            using (var adder = new FormulaAdder(ConnectionString, formulaColorItem, availableCanSizes,
                                                customerID, autoFormula, databasePartNumber,
                                                databaseVersion, baseBarcodeReader, catWords, this))
            {
                adder.Add();
                return adder.NewFormulaID;
            }
        }

        /// <summary>
        /// Adds one COLORANT row per pigment quantity to the caller's dataset without saving it.
        /// Amounts are cast to short, so in the default unchecked context a value above 32767
        /// wraps.
        /// </summary>
        internal static void AddColorants(IFormulaColorItem formulaColorItem, CustomerFiles customerFiles,
                                         Guid formulaID)
        {
            foreach (IPigmentQuantity iPigQuantity in formulaColorItem.PigmentQuantityList)
            {
                CustomerFiles.COLORANTRow colorantRow = customerFiles.COLORANT.NewCOLORANTRow();
                colorantRow.FORMULAID = formulaID;
                colorantRow.PIGMENTID = iPigQuantity.PigmentName;
                colorantRow.MAJOR = (short) iPigQuantity.MajorAmount;
                colorantRow.MINOR = (short) iPigQuantity.MinorAmount;
                colorantRow.SUBMINOR = (short) iPigQuantity.SubMinorAmount;
                colorantRow.SUBSUBMINOR = (short) iPigQuantity.SubSubMinorAmount;
                colorantRow.R = iPigQuantity.RGB.R;
                colorantRow.G = iPigQuantity.RGB.G;
                colorantRow.B = iPigQuantity.RGB.B;
                customerFiles.COLORANT.AddCOLORANTRow(colorantRow);
            }
        }

        public string GetNextAutoFormulaCode()
        {
            // "y" is the year without century and without a leading zero, followed by two-digit
            // month, day, 24-hour hour, minute and second. Two calls in the same second return the
            // same code.
            return string.Format("{0:yMMddHHmmss}", DateTime.Now);
        }

        /// <summary>
        /// Empties eleven tables in the order listed, reusing one command. Each DELETE runs on its
        /// own outside any transaction, so a failure partway leaves the earlier tables already
        /// empty. The in-memory shared dataset is not cleared.
        /// </summary>
        public void ClearAllCustomerFiles()
        {
            using (var scon = new SqlConnection(ConnectionString))
            {
                scon.Open();
                var cmd = new SqlCommand("Delete from ALLCOLORANTS", scon);
                cmd.ExecuteScalar();
                cmd.CommandText = "Delete from AVAILABLECANSIZES";
                cmd.ExecuteScalar();
                cmd.CommandText = "Delete from CANSIZE";
                cmd.ExecuteScalar();
                cmd.CommandText = "Delete from COLOR";
                cmd.ExecuteScalar();
                cmd.CommandText = "Delete from COLORANT";
                cmd.ExecuteScalar();
                cmd.CommandText = "Delete from CONFIG";
                cmd.ExecuteScalar();
                cmd.CommandText = "Delete from CUSTOMER";
                cmd.ExecuteScalar();
                cmd.CommandText = "Delete from FORMULA";
                cmd.ExecuteScalar();
                cmd.CommandText = "Delete from PRODUCTINFO";
                cmd.ExecuteScalar();
                cmd.CommandText = "Delete from REFLECTANCES";
                cmd.ExecuteScalar();
                cmd.CommandText = "Delete from UNITS";
                cmd.ExecuteScalar();
            }
        }

        public void DeleteCustomerFormulasBeforeDate(DateTime selectedDeleteDate)
        {
            // The adapter is not in a using block, so its connection is closed by hand once the
            // fill is done.
            var formulaTableAdapter = new FORMULATableAdapter() { ClearBeforeFill = true, Connection = { ConnectionString = ConnectionString } };
            // ClearBeforeFill replaces whatever the shared FORMULA table held with the rows this
            // query returns for the date.
            formulaTableAdapter.FillByDate(_customerFiles.FORMULA, selectedDeleteDate);
            formulaTableAdapter.Connection.Close();
            using (var connection = new SqlConnection() { ConnectionString = ConnectionString })
            {
                // Each loaded formula is deleted through FormulaDelete on one shared connection.
                // The rows stay in the in-memory table afterwards.
                foreach (var formulaRow in _customerFiles.FORMULA)
                {
                    new FormulaDelete(connection, formulaRow.FORMULAID).DeleteFormula();
                }
            }
        }

        /// <summary>
        /// Deletes the formula's stored COLORANT rows, then inserts new ones built from the item's
        /// pigment list. The two steps are not one transaction, so a failure after the delete
        /// leaves the formula with no colorants.
        /// </summary>
        public void UpdateFormulaFor(IFormulaColorItem formulaColorItem)
        {
            var customerFiles = new CustomerFiles();
            using (var tableAdapter = new COLORANTTableAdapter())
            {
                tableAdapter.Connection.ConnectionString = ConnectionString;
                tableAdapter.Connection.Open();
                tableAdapter.DeleteQueryFormulaID(formulaColorItem.CustomerFileFormulaID);
                AddColorants(formulaColorItem, customerFiles, formulaColorItem.CustomerFileFormulaID);
                tableAdapter.Update(customerFiles);
            }
        }

        /// <summary>
        /// Copies an existing formula with a new pigment list. It loads the formula item and its
        /// FORMULA row, rebuilds the available can sizes, swaps in the pigments, and inserts the
        /// result for the given customer. It then saves the optional color name and the source's
        /// colorant file on the new row.
        /// </summary>
        public CustomerFiles.FORMULARow AddNewFormulaBasedOnFormulaWithPigments(Guid formulaid, List<IPigment> pigmentQuantityList, Guid customerid, CustomerFiles customerFiles, string colorName = null)
        {

            IFormulaColorItem formulaColorItem = GetFormula(formulaid, customerFiles);
            // The database path is written into the item's delimiters before the item is added
            // again.
            IDatabase db = _paintLineFactory.FindDatabaseForID(formulaColorItem.ColorCollectionItem.PaintDatabasePartNumber);
            ((WombatLegacy.Formulation.Delimiters)formulaColorItem.Delimiters).NameDatDirectory = db.Path;
            CustomerFiles.FORMULARow formulaRow;
            using (var adapter = new FORMULATableAdapter() { Connection = { ConnectionString = ConnectionString } })
            {
                adapter.Connection.Open();
                // Index 0 requires the source formula to exist. An unknown ID throws here.
                formulaRow = adapter.GetDataByFormulaID(formulaid)[0];
            }
            AvailableCansizes availableCanSizes = new AvailableCansizes();
            using (var availableCanSizesAdapter = new AVAILABLECANSIZESTableAdapter())
            {
                availableCanSizesAdapter.Connection.ConnectionString = ConnectionString;
                // Can sizes are rebuilt from the source formula's stored AVAILABLECANSIZES rows,
                // using the can size name for both name arguments.
                foreach (var availableCanSizesRow in availableCanSizesAdapter.GetDataByFormulaID(formulaid))
                {
                    availableCanSizes.Add(new CanSize(availableCanSizesRow.CANSIZE, availableCanSizesRow.CANSIZE, (float)availableCanSizesRow.BASEAMT, 0));
                }
            }

            formulaColorItem.PigmentQuantityList.Clear();
            // Each IPigment is cast to IPigmentQuantity by the foreach. An element that is not one
            // throws InvalidCastException.
            foreach (IPigmentQuantity pigmentQuantity in pigmentQuantityList)
            {
                formulaColorItem.PigmentQuantityList.Add(pigmentQuantity);
            }
            // Clearing both IDs means the item no longer points at the source formula's records.
            formulaColorItem.CustomerFileFormulaID = Guid.Empty;
            formulaColorItem.CustomerFileCustomerID = Guid.Empty;

            // The source row's AUTOFORMULACODE, part number and version number are reused for the
            // copy.
            CustomerFiles.FORMULARow newFormulaRow = AddFormula(formulaColorItem, availableCanSizes, customerid, formulaRow.AUTOFORMULACODE, formulaRow.DATABASEPARTNUMBER, formulaRow.DATABASEVERSIONNUMBER);
            if (colorName != null)
            {
                newFormulaRow.COLORNAME = colorName;
            }
            if (!formulaRow.IsCOLORANTFILENull())
            {
                newFormulaRow.COLORANTFILE = formulaRow.COLORANTFILE;
            }

            // A second save is needed because the color name and colorant file are set only after
            // AddFormula has returned the row.
            using (var adapter = new FORMULATableAdapter() {Connection = {ConnectionString = ConnectionString}})
            {
                adapter.Connection.Open();
                adapter.Update(newFormulaRow);
            }

            return newFormulaRow;
        }

        /// <summary>
        /// Uses the first can size row that matches the formula and base amount. No row, or a null
        /// barcode, gives an empty string.
        /// </summary>
        public string GetBarcodeForFormula(Guid customerFileID, float baseAmount)
        {
            using (var barcodeTableAdapter = new AVAILABLECANSIZESTableAdapter())
            {
                barcodeTableAdapter.Connection.ConnectionString = ConnectionString;
                barcodeTableAdapter.Connection.Open();
                CustomerFiles.AVAILABLECANSIZESDataTable table = barcodeTableAdapter.GetDataByFormulaBaseAmount(baseAmount, customerFileID);
                if (table.Count > 0)
                {
                    CustomerFiles.AVAILABLECANSIZESRow row = table[0];
                    if (!row.IsBARCODENull())
                    {
                        return row.BARCODE;
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Prefix search. For example, "AB" becomes the LIKE pattern "AB%" and matches "AB12".
        /// Formulas with an empty code, or with no COLOR row to join to, are left out, and results
        /// are ordered by code.
        /// </summary>
        public IList<FormulaCodeSearchResult> GetAllFormulasWithFormulaCode(string formulaCodeSearch)
        {
            List<FormulaCodeSearchResult> formulaCodeSearchResults = new List<FormulaCodeSearchResult>();
            using (SqlConnection con = new SqlConnection(ConnectionString))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand("SELECT        FORMULA.FORMULAID, COLOR.CUSTOMERID, FORMULA.DATETIME, FORMULA.FORMULACODE FROM            FORMULA INNER JOIN COLOR ON FORMULA.COLORID = COLOR.COLORID WHERE (FORMULA.FORMULACODE <> '') And (FORMULA.FORMULACODE LIKE @formCode) Order by FORMULA.FORMULACODE", con))
                {
                    // The value is passed as a parameter, but any "%" or "_" the user types still
                    // acts as a LIKE wildcard.
                    cmd.Parameters.AddWithValue("formCode", string.Format("{0}%",formulaCodeSearch));
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while(reader.Read())
                        {
                            // Columns are read by position, in the order of the SELECT list.
                            Guid formulaID = reader.GetGuid(0);
                            Guid customerID = reader.GetGuid(1);
                            DateTime dateTime = reader.GetDateTime(2);
                            string formulaCode = reader.GetString(3);
                            var formulaCodeItem = new FormulaCodeSearchResult(customerID, formulaID, formulaCode, dateTime);
                            formulaCodeSearchResults.Add(formulaCodeItem);
                        }
                    }
                }
            }
            return formulaCodeSearchResults;
        }

        /// <summary>
        /// Returns "First Last", or "First " when the last name is null, or just the last name when
        /// there is no first name. It returns "" when the ID is empty or unknown.
        /// </summary>
        public string GetCustomerName(Guid customerFileCustomerID)
        {
            CustomerFiles.CUSTOMERRow customer = GetCustomerForCustomerID(customerFileCustomerID);
            if (customer == null) return "";
            
            var sb = new StringBuilder();
            string firstName = customer.FIRSTNAME;
            if (!StringUtils.IsEmpty(firstName))
            {
                sb.Append(firstName);
                sb.Append(" ");
                if (!customer.IsLASTNAMENull())
                    sb.Append(customer.LASTNAME);
            }
            else
            {
                if (!customer.IsLASTNAMENull())
                    sb.Append(customer.LASTNAME);   
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns the job description of the first FORMULA row for the ID, or "" when there is no
        /// row or the column is null. The next three methods follow the same pattern.
        /// </summary>
        public string GetJobDescription(Guid customerFileFormulaID)
        {
            using (var adapter = new FORMULATableAdapter())
            {
                adapter.Connection.ConnectionString = ConnectionString;
                var formulaData = adapter.GetDataByFormulaID(customerFileFormulaID);
                if (formulaData.Any())
                {
                    var form = formulaData.First();
                    if (form != null && !form.IsJOBDESCNull()) return form.JOBDESC;
                }
            }
            return "";
        }

        /// <summary>
        /// Same lookup as GetJobDescription, returning FORMULACODE instead.
        /// </summary>
        public string GetFormulaCode(Guid customerFileFormulaID)
        {
            using (var adapter = new FORMULATableAdapter())
            {
                adapter.Connection.ConnectionString = ConnectionString;
                var formulaData = adapter.GetDataByFormulaID(customerFileFormulaID);
                if (formulaData.Any())
                {
                    var form = formulaData.First();
                    if (form != null && !form.IsFORMULACODENull()) return form.FORMULACODE;
                }
            }
            return "";
        }

        /// <summary>
        /// Same lookup as GetJobDescription, returning COLORDESC instead.
        /// </summary>
        public string GetColorDescription(Guid customerFileFormulaID)
        {
            using (var adapter = new FORMULATableAdapter())
            {
                adapter.Connection.ConnectionString = ConnectionString;
                var formulaData = adapter.GetDataByFormulaID(customerFileFormulaID);
                if (formulaData.Any())
                {
                    var form = formulaData.First();
                    if (form != null && !form.IsCOLORDESCNull()) return form.COLORDESC;
                }
            }
            return "";
        }

        /// <summary>
        /// Same lookup as GetJobDescription, returning NOTES instead.
        /// </summary>
        public string GetFormulaNotes(Guid customerFileFormulaID)
        {
            using (var adapter = new FORMULATableAdapter())
            {
                adapter.Connection.ConnectionString = ConnectionString;
                var formulaData = adapter.GetDataByFormulaID(customerFileFormulaID);
                if (formulaData.Any())
                {
                    var form = formulaData.First();
                    if (form != null && !form.IsNOTESNull()) return form.NOTES;
                }
            }
            return "";
        }

        /// <summary>
        /// Adds the passed rows to the caller's dataset and saves each table right after its rows
        /// are added, in this order: COLOR, FORMULA, CANSIZE, PRODUCTINFO, UNITS, COLORANT,
        /// REFLECTANCES. The rows must have been created from customerFiles's own tables, or the
        /// Add calls throw.
        /// </summary>
        public bool CreateColorRecord(CustomerFiles customerFiles, CustomerFiles.COLORRow oColor, CustomerFiles.FORMULARow oFormula, 
            CustomerFiles.CANSIZERow[] oCanSizeRows,            CustomerFiles.PRODUCTINFORow oProductInfo, 
            CustomerFiles.UNITSRow oUnits, 
            CustomerFiles.COLORANTRow[] oColorants, List<CustomerFiles.REFLECTANCESRow> reflRows)
        {
            // There is no transaction across the saves, so a failure leaves the earlier tables
            // already written. The exception is logged and rethrown, which means the method only
            // ever returns true.
            try
            {
                //add color row
                customerFiles.COLOR.AddCOLORRow(oColor);
                using (var colorTableAdapter = new COLORTableAdapter())
                {
                    UpdateTheTable(customerFiles, colorTableAdapter);
                }

                    //add formula row
                    customerFiles.FORMULA.AddFORMULARow(oFormula);
                using (var formulaTableAdapter = new FORMULATableAdapter())
                {
                    UpdateTheTable(customerFiles, formulaTableAdapter);
                }

                    //add cansize rows
                    foreach (var cs in oCanSizeRows)
                {
                    customerFiles.CANSIZE.AddCANSIZERow(cs);
                }

                using (var canSizeTableAdapter = new CANSIZETableAdapter())
                {
                    UpdateTheTable(customerFiles, canSizeTableAdapter);
                }

                    //add productinfo row
                    customerFiles.PRODUCTINFO.AddPRODUCTINFORow(oProductInfo);
                using (var productInfoTableAdapter = new PRODUCTINFOTableAdapter())
                {
                    UpdateTheTable(customerFiles, productInfoTableAdapter);
                }

                    //add a units row
                    customerFiles.UNITS.AddUNITSRow(oUnits);
                using(var unitsTableAdapter = new UNITSTableAdapter())
                {
                    UpdateTheTable(customerFiles, unitsTableAdapter);
                }

                    //add the colorant rows
                    foreach (var c in oColorants)
                {
                    customerFiles.COLORANT.AddCOLORANTRow(c);
                }

                using (var colorantTableAdapter = new COLORANTTableAdapter())
                {
                    UpdateTheTable(customerFiles, colorantTableAdapter);
                }

                    // add the reflectance rows
                    foreach (var refl in reflRows)
                {
                    customerFiles.REFLECTANCES.AddREFLECTANCESRow(refl);
                }

                    using (var reflectancesTableAdapter = new REFLECTANCESTableAdapter())
                    {
                        UpdateTheTable(customerFiles, reflectancesTableAdapter);
                    }
            }
            catch(Exception ex)
            {
                Log.Error("Unable to create color record", ex);
                throw;
            }
            return true;
        }

        /// <summary>
        /// dynamic lets one helper drive any of the generated adapter types, with Connection and
        /// Update bound at run time. Each adapter's Update saves only its own table of the dataset.
        /// </summary>
        private void UpdateTheTable(CustomerFiles customerFiles, dynamic tableAdapter)
        {
            tableAdapter.Connection.ConnectionString = ConnectionString;
            tableAdapter.Connection.Open();
            tableAdapter.Update(customerFiles);
            tableAdapter.Connection.Close();
        }

        /// <summary>
        /// Each call opens a new connection through NumberOfCustomers.
        /// </summary>
        public int GetCustomerCount()
        {
            return NumberOfCustomers;
        }

        /// <summary>
        /// Each call opens a new connection through NumberOfFormulas.
        /// </summary>
        public int GetFormulaCount()
        {
            return NumberOfFormulas;
        }
    }
}
