/*
 * Checks the customer-files DAO against a CUSTOMER database on SQL Server. A class fixture
 * recreates that database with one table per CustomerFiles DataSet table, skipping the three view
 * tables. The tests add customers, save formulas with cans, colorants and units, then search,
 * update and delete them. All tests in the class share the database, so counts are taken relative
 * to a starting value and saved formulas are deleted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using PriviDor.Dao;
using WombatDao.CustomerFiles;
using Xunit;

namespace Tests.WombatDao
{
    // The DataSet, not the namespace CustomerFiles of part 005 (which the tests also reference).
    using CustomerFiles = global::WombatDao.CustomerFiles.CustomerFiles;

    /// <summary>
    /// The CUSTOMER database on the stand-in, its tables made from the CustomerFiles DataSet (the
    /// customer database's own creation belongs to the customer files part).
    /// </summary>
    public class CustomerDatabaseFixture : IDisposable
    {
        /// <summary>
        /// Builds a CUSTOMER database whose files sit in a fresh temporary folder.
        /// </summary>
        public CustomerDatabaseFixture()
        {
            Folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "wombatdao-customer-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(Folder);
            // A CUSTOMER database left over from an earlier run is dropped first so CREATE
            // DATABASE can succeed.
            SqlServerFixture.Execute(SqlServerFixture.MasterConnection, "IF DB_ID('CUSTOMER') IS NOT NULL DROP DATABASE [CUSTOMER]");
            SqlServerFixture.Execute(SqlServerFixture.MasterConnection, string.Format("CREATE DATABASE [CUSTOMER] ON PRIMARY (NAME = N'CUSTOMER', FILENAME = N'{0}')", System.IO.Path.Combine(Folder, "customer.mdf")));
            // CONFIG is created by hand because it is not built from the DataSet.
            var sql = new StringBuilder("CREATE TABLE CONFIG (NAME nvarchar(50));\n");
            // These DataSet tables are views, so no tables are created for them.
            var views = new[] { "FORMULAWithCustomerID", "CanSizeView", "CustomerFormulaView" };
            foreach (DataTable table in new CustomerFiles().Tables.Cast<DataTable>().Where(t => !views.Contains(t.TableName)))
            {
                sql.AppendFormat("CREATE TABLE {0} ({1});\n", table.TableName, string.Join(", ", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName + " " + SqlType(c))));
            }
            // Swaps the database name in the master connection string so the table script runs
            // inside CUSTOMER.
            SqlServerFixture.Execute(SqlServerFixture.MasterConnection.Replace("Master", "CUSTOMER"), sql.ToString());
        }

        public string Folder { get; private set; }

        /// <summary>
        /// Maps a DataSet column type to an SQL column type. For example, a string with MaxLength
        /// 50 gives nvarchar(50), a string with no positive MaxLength gives nvarchar(255), and any
        /// type not listed, such as DateTime, gives datetime.
        /// </summary>
        internal static string SqlType(DataColumn column)
        {
            Type t = column.DataType;
            return t == typeof(Guid) ? "uniqueidentifier" : t == typeof(string) ? "nvarchar(" + (column.MaxLength > 0 ? column.MaxLength : 255) + ")"
                 : t == typeof(int) ? "int" : t == typeof(short) ? "smallint" : t == typeof(double) ? "float" : t == typeof(decimal) ? "decimal(18, 6)"
                 : t == typeof(bool) ? "bit" : "datetime";
        }

        /// <summary>
        /// Errors while dropping the database or deleting the folder are swallowed, so cleanup
        /// never fails the run.
        /// </summary>
        public void Dispose()
        {
            try
            {
                SqlServerFixture.Execute(SqlServerFixture.MasterConnection, "DROP DATABASE [CUSTOMER]");
                System.IO.Directory.Delete(Folder, true);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Sharing the SqlServer collection keeps these tests from running in parallel with the other
    /// SQL Server tests.
    /// </summary>
    [Collection("SqlServer")]
    public class CustomerFilesDaoTests : IClassFixture<CustomerDatabaseFixture>
    {
        private readonly CustomerDatabaseFixture _fixture;

        public CustomerFilesDaoTests(CustomerDatabaseFixture fixture)
        {
            _fixture = fixture;
        }

        private ICustomerFilesDao CreateDao()
        {
            // The installed paint lines are read from the fixture's folder, and the other two
            // arguments are null.
            return CustomerFilesDaoFactory.CreateCustomerFilesDao(null, new InstalledPaintLineFactory(new InstalledDatabasesDao(_fixture.Folder)), null);
        }

        /// <summary>
        /// A saved formula as the legacy import writes it (CreateColorRecord); the formula colour
        /// items that GetFormula builds hold a WPF type that does not load under Mono.
        /// </summary>
        private static CustomerFiles.FORMULARow SaveFormula(ICustomerFilesDao dao, Guid customerId, string code, DateTime date)
        {
            // The rows are filled through the DataSet's generated row types, and CreateColorRecord
            // is handed each of them.
            var data = new CustomerFiles();
            var color = data.COLOR.NewCOLORRow();
            color.COLORID = Guid.NewGuid(); color.CUSTOMERID = customerId; color.R = 10; color.G = 20; color.B = 30;
            var units = data.UNITS.NewUNITSRow();
            units.UNITID = Guid.NewGuid(); units.MAJORTITLE = "oz"; units.MAJORUNIT = 1; units.MINORTITLE = "48th"; units.MINORUNIT = 48m;
            var product = data.PRODUCTINFO.NewPRODUCTINFORow();
            product.PRODUCTID = Guid.NewGuid(); product.UNITID = units.UNITID; product.BASE = "Deep"; product.PRODLINE = "Premium";
            var formula = data.FORMULA.NewFORMULARow();
            formula.FORMULAID = Guid.NewGuid(); formula.COLORID = color.COLORID; formula.PRODUCTID = product.PRODUCTID; formula.AUTOFORMULACODE = false;
            formula.FORMULACODE = code; formula.JOBDESC = "Kitchen"; formula.DATETIME = date; formula.COLORNAME = "Sea Mist"; formula.DEFAULTCAN = "Gallon";
            formula.BASEAMT = 128; formula.MODE = "ManualEntry";
            // Quart gets base amount 32 and barcode "01230", Gallon gets 128 and "01231".
            var cans = new[] { "Quart", "Gallon" }.Select((name, i) =>
            {
                var can = data.CANSIZE.NewCANSIZERow();
                can.PRODUCTID = product.PRODUCTID; can.CANSIZE = name; can.BASEAMT = i == 0 ? 32 : 128; can.BARCODE = "0123" + i;
                return can;
            }).ToArray();
            var colorant = data.COLORANT.NewCOLORANTRow();
            colorant.FORMULAID = formula.FORMULAID; colorant.PIGMENTID = "B"; colorant.MAJOR = 1; colorant.MINOR = 12; colorant.R = 0; colorant.G = 0; colorant.B = 255;
            Assert.True(dao.CreateColorRecord(data, color, formula, cans, product, units, new[] { colorant }, new List<CustomerFiles.REFLECTANCESRow>()));
            return formula;
        }

        [Fact]
        public void CustomerAndFormulaAreSavedFoundByCodeAndDeleted()
        {
            ICustomerFilesDao dao = CreateDao();
            // The count is taken first because other tests in the class add customers to the same
            // database.
            int customers = dao.GetCustomerCount();
            Guid customerId = dao.AddNewCustomer("Lee", "Ann", "555-0100", "1", "Springfield", "1 Main St", "ann@example.com", "7").CUSTOMERID;
            Assert.Equal(customers + 1, dao.GetCustomerCount());
            Assert.True(dao.GetCustomerForCustomerID(customerId).CONTRACTOR);

            CustomerFiles.FORMULARow formula = SaveFormula(dao, customerId, "JOB-77", DateTime.Now);

            // The search on "JOB" can match formulas from other tests, so the result is narrowed
            // by ID.
            FormulaCodeSearchResult found = dao.GetAllFormulasWithFormulaCode("JOB").Single(r => r.FormulaId == formula.FORMULAID);
            Assert.Equal(customerId, found.CustomerId);
            // The name is built first name then last name, and AddNewCustomer takes the last name
            // first.
            Assert.Equal("Ann Lee", dao.GetCustomerName(customerId));
            Assert.Equal("Kitchen", dao.GetJobDescription(formula.FORMULAID));
            Assert.Equal(customerId, dao.GetCustomerForFormulaID(formula.FORMULAID).Single().CUSTOMERID);
            // The names are sorted before comparing, so the order the DAO returns does not matter.
            Assert.Equal(new[] { "Gallon", "Quart" }, dao.GetCansizesForFormula(formula.FORMULAID).Select(c => c.Name).OrderBy(n => n));

            var view = new CustomerFiles();
            dao.GetFormulasForCustomer(customerId, view);
            CustomerFiles.CustomerFormulaViewRow row = view.CustomerFormulaView.Single();
            Assert.Equal("Lee", row.LASTNAME);
            Assert.Equal("Gallon", row.CANSIZE);
            // Gallon is the formula's default can, so its barcode "01231" shows in the view.
            Assert.Equal("01231", row.BARCODE);
            row.FORMULACODE = "JOB-78";
            // The edited view row is written back, changing the stored formula code.
            dao.UpdateFormulas(row);
            Assert.Equal("JOB-78", dao.GetFormulaCode(formula.FORMULAID));

            dao.DeleteFormula(formula.FORMULAID);
            Assert.DoesNotContain(dao.GetAllFormulasWithFormulaCode("JOB"), r => r.FormulaId == formula.FORMULAID);
            // A formula that no longer exists gives an empty code rather than null.
            Assert.Equal("", dao.GetFormulaCode(formula.FORMULAID));
            Assert.Empty(dao.GetCansizesForFormula(formula.FORMULAID));
        }

        [Fact]
        public void OnlyFormulasBeforeTheDateAreDeleted()
        {
            ICustomerFilesDao dao = CreateDao();
            // A three-argument overload of AddNewCustomer.
            Guid customerId = dao.AddNewCustomer("Old", "Formulas", "").CUSTOMERID;
            CustomerFiles.FORMULARow old = SaveFormula(dao, customerId, "OLD-1", new DateTime(2001, 1, 1));
            CustomerFiles.FORMULARow recent = SaveFormula(dao, customerId, "NEW-1", new DateTime(2030, 1, 1));

            // The 2010 cutoff falls between the two formula dates, so only the 2001 formula is
            // deleted.
            dao.DeleteCustomerFormulasBeforeDate(new DateTime(2010, 1, 1));

            Assert.Equal("", dao.GetFormulaCode(old.FORMULAID));
            Assert.Equal("NEW-1", dao.GetFormulaCode(recent.FORMULAID));
            // The surviving formula is deleted so later tests do not find it in the shared
            // database.
            dao.DeleteFormula(recent.FORMULAID);
        }
    }
}
