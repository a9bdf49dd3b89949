/*
 * Restores customer files from a zipped legacy backup. The archive is extracted to a temporary
 * directory and opened through a native library, which returns each customer and each of its
 * formulas as an XML string. The native calls must run in order: open, count, fetch the first
 * customer, start the formula cursor after each customer, fetch the next customer, then close.
 * Each customer's XML becomes a customer row. Each formula's XML becomes color, reflectance,
 * formula, units, product, can-size and colorant rows, which are handed to ICustomerFilesDao in a
 * single call. Formulas repeated within one customer are skipped. Two small wrapper classes expose
 * an SMO server and its connection through virtual members.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using CustomerFiles.Properties;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using SoldaTix.Utility;
using WombatDao.CustomerFiles;
using WombatDao;
using Ionic.Zip;
using FileUtils = SoldaTix.Utility.FileUtils;
using StringUtils = SoldaTix.Utility.StringUtils;

namespace CustomerFiles
{
    /// <summary>
    /// Holds an SMO Server and a connection wrapper built once from its ConnectionContext. The
    /// virtual property lets a subclass return a different connection wrapper, while GetSmoServer
    /// still hands back the wrapped Server.
    /// </summary>
    public class SmoServerWrapper
    {
        private readonly Server _server;
        private readonly SmoServerConnectionWrapper _serverConnectionWrapper;

        public SmoServerWrapper(Server server)
        {
            _server = server;
            // The wrapper is created here once, so ConnectionContextWrapper returns the same
            // instance for the lifetime of this object.
            _serverConnectionWrapper = new SmoServerConnectionWrapper( _server.ConnectionContext);
        }

        public virtual SmoServerConnectionWrapper ConnectionContextWrapper
        {
            get { return _serverConnectionWrapper; }
        }

        public Server GetSmoServer()
        {
            return _server;
        }
    }

    /// <summary>
    /// Forwards ConnectionString and IsOpen to the wrapped ServerConnection. Both members are
    /// virtual, so a subclass can answer them without a live server.
    /// </summary>
    public class SmoServerConnectionWrapper
    {
        private readonly ServerConnection _serverConnection;

        public SmoServerConnectionWrapper(ServerConnection serverConnection)
        {
            _serverConnection = serverConnection;
        }

        public virtual string ConnectionString{
            get { return _serverConnection.ConnectionString; }
            // Writes straight through to the wrapped SMO connection object, so every holder of
            // that same ServerConnection sees the new string.
            set { _serverConnection.ConnectionString = value; }
        }

        public virtual bool IsOpen { get { return _serverConnection.IsOpen; } }

        public ServerConnection GetSmoServerConnection()
        {
            return _serverConnection;
        }
    }

    /// <summary>
    /// Converts a legacy backup into the current customer-file tables. RestoreFromGarrovia drives
    /// the walk over the native cursors, while CreateCustomer and CreateFormula each convert one
    /// XML record into rows.
    /// </summary>
    internal class ImportLegacyColorDesigner
    {
        #region DLL IMPORTS
        #region COLORDESIGNERLEGACYDLL
        /// <summary>
        /// Library name shared by every DllImport below; the library is loaded when the first of
        /// these methods is called.
        /// </summary>
        private const string GarroviaCustomerFilesDll = "MRCustomerFiles.dll";


        #region ColorDesigner Legacy DLL Declarations

        /// <summary>
        /// Writes the number of customer records into the ref argument; RestoreFromGarrovia treats
        /// a count of zero as a failure.
        /// </summary>
        [DllImport(GarroviaCustomerFilesDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern ECustErr GetCDCustomerRecordCount(ref uint lRecordCount);

        /// <summary>
        /// The path is marshalled with the default DllImport character set, which is ANSI;
        /// RestoreFromGarrovia passes the extracted temp directory.
        /// </summary>
        [DllImport(GarroviaCustomerFilesDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern ECustErr OpenCDDatabase(string strPath);

        [DllImport(GarroviaCustomerFilesDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern void CloseCDDatabase();

        /// <summary>
        /// Both customer cursor calls return the record through the ref IntPtr as a BSTR, which the
        /// caller copies with Marshal.PtrToStringBSTR and then frees.
        /// </summary>
        [DllImport(GarroviaCustomerFilesDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern ECustErr GetFirstCDCustomer(ref IntPtr bstrCustomer);

        [DllImport(GarroviaCustomerFilesDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern ECustErr GetNextCDCustomer(ref IntPtr bstrCustomer);

        /// <summary>
        /// The formula cursor is started after each customer has been read; any code other than OK
        /// ends that customer's formula loop.
        /// </summary>
        [DllImport(GarroviaCustomerFilesDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern ECustErr GetFirstCDFormula(ref IntPtr bstrFormula);

        [DllImport(GarroviaCustomerFilesDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern ECustErr GetNextCDFormula(ref IntPtr bstrFormula);

        /// <summary>
        /// Values follow declaration order from 0, so OK is 0 and DUP_CODE is 6; each native int
        /// return is read directly as one of these.
        /// </summary>
        internal enum ECustErr
        {
            OK,
            UNDEFINED,
            NOT_OPEN,
            BAD_INDEX,
            NEW_RECORD_FAILED,
            NO_MORE_RECORDS,
            DUP_CODE
        }

        #endregion


        #endregion
        #endregion



        /// <summary>
        /// en-US with user overrides turned off, so "12.5" parses with a dot as the decimal
        /// separator whatever the machine's regional settings are.
        /// </summary>
        private static readonly CultureInfo _eNCultureInfo = new CultureInfo("en-US", false);

        
        private readonly FileUtils _fileUtils;
        /// <summary>
        /// Typed dataset whose tables serve as factories for new rows in CreateFormula. The same
        /// instance is reused for every formula and is also passed to the DAO with each record.
        /// </summary>
        private readonly WombatDao.CustomerFiles.CustomerFiles _customerFiles;

        public ImportLegacyColorDesigner()
        {
            _fileUtils = new FileUtils();
            _customerFiles = new WombatDao.CustomerFiles.CustomerFiles();
        }

        /// <summary>
        /// Returns false only when the file is not a zip archive. An open, count or first-read
        /// failure throws, while bad customers and formulas are counted and skipped. For example,
        /// with three customers where the second has malformed XML, two customers are created and
        /// the loop still reaches the third.
        /// </summary>
        public bool RestoreFromGarrovia(string databaseFileName, ICustomerFilesDao customerFilesDao, PercentCompleteEventHandler percentCompleteEventHandler, Action<bool> restoreCompleteAction)
        {
            uint lRecordCount = 0;
            IntPtr pBstrIn = new IntPtr();

            // An empty result means ExtractToTempFile rejected the file, so nothing is opened and
            // no data is cleared.
            string tempDirectory = ExtractToTempFile(databaseFileName);
            if( string.IsNullOrEmpty(tempDirectory) )
                return false;

            var timer = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                // The legacy database is read as XML over interop. ICustomerFilesDao can be
                // implemented as a mock object to make this functionality testable.

                ECustErr ecerr = OpenCDDatabase(tempDirectory);
                if (ecerr != ECustErr.OK)
                    throw new Exception("Error opening ColorDesigner Legacy Database: " + ecerr);

                ecerr = GetCDCustomerRecordCount(ref lRecordCount);

                if (ecerr != ECustErr.OK)
                {
                    throw new Exception("Error getting customer record count");
                }

                // lRecordCount is unsigned, so this only fires on a count of exactly zero.
                if (lRecordCount <= 0)
                {
                    throw new Exception("Could not find any customer files");
                }

                ecerr = GetFirstCDCustomer(ref pBstrIn);
                // NO_MORE_RECORDS here means the count was positive yet no first record could be
                // fetched.
                if (ecerr == ECustErr.NO_MORE_RECORDS) { throw new Exception("Unable to read first customer file from backup"); }
                if (ecerr != ECustErr.OK) { throw new Exception("Unable to get the first customer"); }

                // Existing data is cleared only after the open, the count and the first read have
                // all succeeded, so those early failures leave the current customer files
                // untouched. An exception after this point leaves whatever was already imported.
                customerFilesDao.ClearAllCustomerFiles();

                IntPtr pBstrFrmIn = new IntPtr();
                XmlDocument xmlDoc = new XmlDocument();
                XmlDocument xmlDocFormula;
                XmlNodeList formulaInfoList;
                XmlNode recordIndexNode, formulaIndexNode;

                int formulaIndex = 0;
                int customerCount = 0;
                int customerProcessError = 0;
                int formulaProcessError = 0;
                int duplicateFormulaCount = 0;

                // The first customer is already in pBstrIn from GetFirstCDCustomer; each later
                // pass gets its record from GetNextCDCustomer in the loop condition.
                do
                {
                    customerCount++;

                    // Retieve the string from the unmanaged pointer.
                    string strCustomer = Marshal.PtrToStringBSTR(pBstrIn);
                    // The text was copied into a managed string on the line above, so the BSTR is
                    // freed before parsing, and a parse failure below cannot leave it allocated.
                    Marshal.FreeBSTR(pBstrIn);
                    Guid customerGuid;

                    try
                    {
                        // The customer XML is parsed here and again inside CreateCustomer; a
                        // failure in either counts as one customer error.
                        xmlDoc.LoadXml(strCustomer);
                        customerGuid = CreateCustomer(strCustomer, customerFilesDao);
                    }
                    catch (Exception)
                    {
                        //failed to LoadXml or create customer.
                        customerProcessError++;
                        // A continue in a do-while jumps to the loop condition, so the next
                        // customer is still fetched; this customer's formula cursor is never
                        // started.
                        continue;
                    }

                    recordIndexNode = xmlDoc.SelectSingleNode("//RecordIndex");
                    ecerr = GetFirstCDFormula(ref pBstrFrmIn);
                    // On any code other than OK the continue moves straight to GetNextCDCustomer,
                    // leaving the customer saved with no formulas.
                    if (ecerr != ECustErr.OK)
                    {
                        // This is odd, but not an error. Some customers legitimately have no formulas.
                        continue;
                    }
                    // A fresh document for each customer holds copies of the formulas already
                    // accepted for that customer, so duplicate detection never spans two
                    // customers.
                    xmlDocFormula = new XmlDocument();

                    //Create root node so that partially imported formulas can be compared
                    //against existing ones. 
                    recordIndexNode = xmlDocFormula.CreateNode(XmlNodeType.Element, "Root", "");
                    xmlDocFormula.AppendChild(recordIndexNode);

                    // The first formula is already in pBstrFrmIn; later ones come from
                    // GetNextCDFormula in the loop condition, and each continue below jumps there.
                    do
                    {
                        formulaIndex++;

                        // Retrieve the string from the unmanaged pointer.
                        string strFormula = Marshal.PtrToStringBSTR(pBstrFrmIn);
                        Marshal.FreeBSTR(pBstrFrmIn);
                        try
                        {
                            // xmlDoc is reused: loading the formula replaces the customer XML it
                            // held, which is no longer needed once CreateCustomer has run.
                            xmlDoc.LoadXml(strFormula);
                        }
                        catch (Exception)
                        {
                            //failed to LoadXml.
                            formulaProcessError++;
                            continue;
                        }

                        formulaIndexNode = xmlDoc.SelectSingleNode("//SavedTime");
                        // Empty when the formula has no SavedTime element.
                        string variantTime = formulaIndexNode == null ? "" : ((XmlElement)formulaIndexNode).GetAttribute("VariantTime");

                        recordIndexNode = xmlDocFormula.SelectSingleNode("../FormulaInfo/SavedTime[@VariantTime='" + variantTime + "']");
                        if (recordIndexNode != null)
                        {
                            //The node already exists. Don't create a new customer formula record. 
                            //Move onto the next formula within the DB.
                            duplicateFormulaCount++;
                            continue;
                        }

                        //We have to do this, otherwise the XML that we retrieve from the Legacy DB instance, and the 
                        //XML within the customer formula table will never be the same 
                        if (formulaIndexNode != null)
                            formulaIndexNode.InnerText = "";
                        // All formulas accepted so far for this customer, stored under Root as
                        // FormulaInfo elements by the append below.
                        formulaInfoList = xmlDocFormula.SelectNodes("Root/FormulaInfo");
                        bool isDuplicate = false;
                        for (int i = 0; i < formulaInfoList.Count; i++)
                        {
                            // InnerText joins only the text nodes and ignores markup and
                            // attributes. With the SavedTime text blanked above, two formulas that
                            // differ only in their save time compare equal.
                            if (xmlDoc.DocumentElement.InnerText == formulaInfoList.Item(i).InnerText)
                            {
                                isDuplicate = true;
                                break;
                            }
                        }
                        if (isDuplicate)
                        {
                            duplicateFormulaCount++;
                            continue;
                        }

                        // The copy is recorded before CreateFormula runs, so a formula whose save
                        // fails still counts as seen for later duplicates of the same customer.
                        recordIndexNode = xmlDocFormula.CreateNode(XmlNodeType.Element, "FormulaInfo", "");
                        recordIndexNode.InnerXml = xmlDoc.DocumentElement.InnerXml;
                        xmlDocFormula.SelectSingleNode("Root").AppendChild(recordIndexNode);


                        try
                        {
                            // Receives the original strFormula rather than the blanked xmlDoc, so
                            // the stored record keeps its SavedTime. A failure is counted and the
                            // loop moves on to the next formula.
                            CreateFormula(strFormula, customerGuid, customerFilesDao);
                        }
                        catch (Exception)
                        {
                            formulaProcessError++;
                        }


                    } while ((ecerr = GetNextCDFormula(ref pBstrFrmIn)) == ECustErr.OK);  // get next formula

                }
                while ((ecerr = GetNextCDCustomer(ref pBstrIn)) == ECustErr.OK);  // get next customer

                // Reached only when both loops end normally; the outer loop stops on the first
                // code other than OK from GetNextCDCustomer.
                CloseCDDatabase();


            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                timer.Stop();
            }

            // Runs only when no exception left the try block; the directory was created for this
            // call by ExtractToTempFile.
            DeleteTempFiles(tempDirectory);
            return true;
        }

        /// <summary>
        /// Deletes each listed file, then the directory. Directory.Delete without the recursive
        /// flag needs an empty directory, so the file pass must come first.
        /// </summary>
        private void DeleteTempFiles(string tempDirectory)
        {
            List<string> filesToDelete = _fileUtils.FilesInDirectory(tempDirectory);
            if (filesToDelete.Count > 0)
            {
                foreach (string fileToDelete in filesToDelete)
                {
                    // Names returned by FilesInDirectory are combined with the directory here, so
                    // they are handled as names relative to it.
                    _fileUtils.DeleteFile(Path.Combine(tempDirectory, fileToDelete));
                }
            }
            Directory.Delete(tempDirectory);
        }

        /// <summary>
        /// Returns "" when the file is not a zip archive. Otherwise it returns a new temp directory
        /// holding every entry whose resolved path stays inside that directory.
        /// </summary>
        private string ExtractToTempFile(string databaseFileName)
        {
            if (!ZipFile.IsZipFile(databaseFileName))
            {
                return "";
            }

            string tempDirectory = _fileUtils.CreateTempDirectory();
            string basePath = Path.GetFullPath(tempDirectory);
            // The trailing separator makes the prefix test exact. Without it, a base of "C:\t\ab"
            // would also accept "C:\t\ab2\x" as inside.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            using (ZipFile zip = ZipFile.Read(databaseFileName))
            {
                foreach (ZipEntry entry in zip)
                {
                    // Entries whose combined path resolves outside the temp directory are skipped
                    // rather than extracted.
                    if (!IsInsideDirectory(basePath, entry.FileName))
                    {
                        continue;
                    }
                    entry.Extract(tempDirectory);
                }
            }

            return tempDirectory;
        }

        /// <summary>
        /// Resolves the entry against the base and checks the prefix, ignoring case. For example,
        /// "data/cust.dat" under "C:\t\ab\" stays inside, while "data/../../x.dat" resolves to
        /// "C:\t\x.dat" and fails.
        /// </summary>
        private static bool IsInsideDirectory(string basePath, string entryName)
        {
            string targetPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            return targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Parses the customer XML, takes the first matching descendant for each field, and returns
        /// the CUSTOMERID of the row the DAO creates. Invalid XML throws from LoadXml before the
        /// DAO is called.
        /// </summary>
        public Guid CreateCustomer(string strCustomer, ICustomerFilesDao customerFilesDao)
        {
            XmlDocument docCustomer = new XmlDocument();
            docCustomer.LoadXml(strCustomer);

            XmlNode phoneNumberNode = docCustomer.SelectSingleNode(".//PhoneNumber");
            XmlNode firstNameNode = docCustomer.SelectSingleNode(".//FirstName");
            XmlNode lastNameNode = docCustomer.SelectSingleNode(".//LastName");
            XmlNode contractorNode = docCustomer.SelectSingleNode(".//Contractor");
            XmlNode cityStateZipNode = docCustomer.SelectSingleNode(".//CityStateZip");
            XmlNode streetNode = docCustomer.SelectSingleNode(".//Street");
            XmlNode emailNode = docCustomer.SelectSingleNode(".//EMail");
            XmlNode recordIndexNode = docCustomer.SelectSingleNode(".//RecordIndex");

            // Arguments go in the order last name, first name, phone, contractor, city/state/zip,
            // street, e-mail, record index; any missing element becomes "".
            WombatDao.CustomerFiles.CustomerFiles.CUSTOMERRow customerRow = customerFilesDao.AddNewCustomer(lastNameNode != null ? lastNameNode.InnerText : "",
                                                                                    firstNameNode != null ? firstNameNode.InnerText : "",
                                                                                    phoneNumberNode != null ? phoneNumberNode.InnerText : "",
                                                                                    contractorNode != null ? contractorNode.InnerText : "",
                                                                                    cityStateZipNode != null ? cityStateZipNode.InnerText : "",
                                                                                    streetNode != null ? streetNode.InnerText : "",
                                                                                    emailNode != null ? emailNode.InnerText : "",
                                                                                    recordIndexNode != null ? recordIndexNode.InnerText : "");


            return customerRow.CUSTOMERID;
        }
        
        /// <summary>
        /// Builds detached rows from _customerFiles for one formula and passes them all to
        /// CreateColorRecord in one call. A missing required element or an unparseable number in
        /// the can sizes or pigments throws, and RestoreFromGarrovia counts that as a formula
        /// error.
        /// </summary>
        public string CreateFormula(string strFormula, Guid customerGuid, ICustomerFilesDao customerFilesDao)
        {
            //Convert XML to a usable object
            XmlDocument docFormula = new XmlDocument();
            docFormula.LoadXml(strFormula);

            XmlNode node;


            //Create a COLOR from the Formula, with the appropriate Colorant and Reflectances

            //Step 1: Create a new color RowID, With its appropriate Customer Guid
            WombatDao.CustomerFiles.CustomerFiles.COLORRow color = _customerFiles.COLOR.NewCOLORRow();
            // The new COLORID ties the reflectances below to this color, and the formula row
            // refers to it through its own COLORID.
            color.COLORID = Guid.NewGuid();
            color.CUSTOMERID = customerGuid;


            //Step 2: Create the COLOR's reflectances

            XmlNodeList reflectanceTypes = docFormula.SelectNodes(".//Spectral[@Type='AlraLio Included' or "
                + "@Type='Reflectance' or "
                + "@Type='Colorgen Included' or @Type='Unknown']");

            List<WombatDao.CustomerFiles.CustomerFiles.REFLECTANCESRow> reflectances = new List<WombatDao.CustomerFiles.CustomerFiles.REFLECTANCESRow>();

            foreach (XmlNode reflectanceType in reflectanceTypes)
            {
                // The wavelength counter restarts for each Spectral element, so every curve begins
                // at R400.
                int i = 0;
                foreach (XmlNode wln in reflectanceType.SelectNodes("R"))
                {
                    WombatDao.CustomerFiles.CustomerFiles.REFLECTANCESRow reflectanceGravura = _customerFiles.REFLECTANCES.NewREFLECTANCESRow();
                    reflectanceGravura.Value = StringUtils.ToDouble(wln.InnerText);
                    // Labels come from position, not from the XML: the first R child becomes
                    // "R400", the fourth (i = 3) "R460" and the sixteenth (i = 15) "R700".
                    reflectanceGravura.Wavelength = "R" + (400 + i++ * 20);
                    
                    reflectanceGravura.ColorID = color.COLORID;
                    // A Competitive attribute takes precedence over Type: "DF100" gives type 4 and
                    // any other competitive value gives 1.
                    node = reflectanceType.Attributes["Competitive"];
                    if (node != null)
                    {
                        // this is a competitive reflectance
                        switch (node.InnerText)
                        {
                            case "DF100":
                                reflectanceGravura.Type = 4;
                                break;
                            default:
                                reflectanceGravura.Type = 1;
                                break;
                        }
                    }
                    else
                    {
                        node = reflectanceType.Attributes["Type"];
                        if (node != null)
                        {
                            switch (node.InnerText)
                            {
                                // Type mapping: AlraLio Included 1, Reflectance 2, Colorgen
                                // Included 3, Unknown or anything else 0. A Spectral element with
                                // neither attribute cannot get here, because the selection above
                                // requires Type.
                                case "AlraLio Included":
                                    reflectanceGravura.Type = 1;
                                    break;
                                case "Reflectance":
                                    reflectanceGravura.Type = 2;
                                    break;
                                case "Colorgen Included":
                                    reflectanceGravura.Type = 3;
                                    break;
                                case "Unknown":
                                    reflectanceGravura.Type = 0;
                                    break;
                                default:
                                    reflectanceGravura.Type = 0;
                                    break;
                            }
                        }
                    }
                    reflectances.Add(reflectanceGravura);
                }
            }


            //Step 3: Parse the color 
            // Configure the RGB color value (for GlobalViewLP display)
            node = docFormula.SelectSingleNode(".//FormulaInfo/DisplayData/OnScreenColorRGB");
            if (node != null && node.InnerText.Length > 0)
            {
                // ensure valid value exists.
                if ((node.InnerText[0] == '#' && node.InnerText.Length == 7) || node.InnerText[0] != '#')
                {
                    try
                    {
                        Color rgbColor = ColorTranslator.FromHtml(node.InnerText);
                        color.R = rgbColor.R;
                        color.G = rgbColor.G;
                        color.B = rgbColor.B;
                    }
                    catch (Exception)
                    {
                        // default to unknown values.
                        color.R = color.G = color.B = -1;
                    }
                }
                else
                {
                    // default to invalid values.
                    color.R = color.G = color.B = -1;
                }
            }
            else
            {
                // default to invalid values.
                color.R = color.G = color.B = -1;
            }

            //STep 4: Parse the CustomerFiles.CustomerFiles.FORMULARow
            WombatDao.CustomerFiles.CustomerFiles.FORMULARow formula = _customerFiles.FORMULA.NewFORMULARow();
            // Defaults; BASEAMT stays 0 when the formula has no CanSize elements.
            formula.AUTOFORMULACODE = false;
            formula.BASEAMT = 0;
            formula.FORMULAID = Guid.NewGuid();
            formula.COLORID = color.COLORID;

            node = docFormula.SelectSingleNode(".//FormulaInfo");
            // node is dereferenced without a check, so a formula with no FormulaInfo element
            // throws here.
            XmlAttribute at = (XmlAttribute)node.Attributes.GetNamedItem("Code");
            formula.FORMULACODE = (at != null) ? at.InnerText : "";
            node = docFormula.SelectSingleNode(".//FormulaInfo/Formula/JobID");
            int jobDescLength = _customerFiles.FORMULA.JOBDESCColumn.MaxLength;
            // Truncates to the column's MaxLength. With a limit of 50, an 80-character JobID keeps
            // its first 50 characters.
            formula.JOBDESC = (node != null) ? node.InnerText.Substring(0, Math.Min(jobDescLength, node.InnerText.Length)) : "";
            node = docFormula.SelectSingleNode(".//FormulaInfo/Formula/ColorID");
            formula.COLORDESC = (node != null) ? node.InnerText : "";
            node = docFormula.SelectSingleNode(".//FormulaInfo/Formula/GlossValue");
            formula.STOREID = (node != null) ? node.InnerText : "";
            node = docFormula.SelectSingleNode(".//FormulaInfo/Formula/ColorID");
            formula.COLORDESC = (node != null) ? node.InnerText : "";
            node = docFormula.SelectSingleNode(".//FormulaInfo/Formula/Notes");
            int notesLength = _customerFiles.FORMULA.NOTESColumn.MaxLength;
            formula.NOTES = (node != null) ? node.InnerText.Substring(0, Math.Min(notesLength, node.InnerText.Length)) : "";

            // Unlike the ".//" lookups, this path is relative to the document node, so it matches
            // only when FormulaInfo is the root element.
            node = docFormula.SelectSingleNode("FormulaInfo/SavedTime");
            if (node != null)
            {
                at = (XmlAttribute)node.Attributes.GetNamedItem("VariantTime");
                if (at != null && at.Value.Length > 0)
                {

                    try
                    {
                        if (at.Value.IndexOf(",") > -1)
                        {
                            // Turns a comma decimal into a dot so en-US parsing reads "44000,5" as
                            // 44000.5.
                            at.Value = at.Value.Replace(",", ".");
                        }
                        // The value is an OLE Automation date: the whole part counts days and the
                        // fraction is the time of day, so a value ending in .5 is noon.
                        formula.DATETIME = DateTime.FromOADate(double.Parse(at.Value, _eNCultureInfo));
                    }
                    catch (Exception)
                    {
                        // An unparseable time, like a missing one, is stored as the import moment.
                        formula.DATETIME = DateTime.Now;
                    }
                }
                else
                    formula.DATETIME = DateTime.Now;
            }
            else
                formula.DATETIME = DateTime.Now;

            // STOREID ends up holding the GlossValue text assigned further down.
            formula.STOREID = "";
            node = docFormula.SelectSingleNode(".//FormulaInfo/DisplayData/ColorName");
            formula.COLORNAME = (node != null) ? node.InnerText : "";
            node = docFormula.SelectSingleNode(".//FormulaInfo/DisplayData/ColorNumber");
            formula.COLORNUMBER = (node != null) ? node.InnerText : "";
            node = docFormula.SelectSingleNode(".//FormulaInfo/DisplayData/ColorSource");
            formula.COLORSRC = (node != null) ? node.InnerText : "";
            node = docFormula.SelectSingleNode(".//FormulaInfo/Formula/GlossValue");
            formula.STOREID = (node != null) ? node.InnerText : "";
            node = docFormula.SelectSingleNode(".//FormulaInfo/DisplayData/Illuminant");
            if (node != null)
            {
                // Case-sensitive mapping: Daylight 0, Incandescent 1, Fluorescent 2; any other
                // text or a missing element gives -1.
                switch (node.InnerText)
                {
                    case "Daylight":
                        formula.ILLUMINANT = 0;
                        break;
                    case "Incandescent":
                        formula.ILLUMINANT = 1;
                        break;
                    case "Fluorescent":
                        formula.ILLUMINANT = 2;
                        break;
                    default:
                        formula.ILLUMINANT = -1;
                        break;
                }
            }
            else
            {
                formula.ILLUMINANT = -1;
            }


            node = docFormula.SelectSingleNode(".//DisplayData/Mode");
            if ((node == null) || (node.InnerText.Length == 0))
            {
                // An absent or empty Mode is stored as "ManualEntry".
                formula.MODE = "ManualEntry";
            }
            else
            {
                formula.MODE = node.InnerText;
            }


            //Step 5: Create the UNITSRow
            WombatDao.CustomerFiles.CustomerFiles.UNITSRow units = _customerFiles.UNITS.NewUNITSRow();

            // Units are built only when a Delimiters element exists. Inside it, every
            // Major/Minor/SubMinor/SubSubMinor child and TerminationString is dereferenced
            // directly, so a missing one throws and the whole formula fails.
            node = docFormula.SelectSingleNode(".//Delimiters");
            if (node != null)
            {
                XmlNode pNode;
                string strBuffer;

                pNode = node.SelectSingleNode("Major/unit");
                strBuffer = pNode.InnerText;
                // An empty unit or "none" in any case gives 0. The major unit parses as float and
                // the other three as decimal; unparseable text also gives 0.
                if (strBuffer.Length == 0 || strBuffer.ToLower().Equals("none")) { units.MAJORUNIT = 0; }
                else { units.MAJORUNIT = SafeParseFloat(strBuffer, _eNCultureInfo); }
                units.MAJORTITLE = node.SelectSingleNode("Major/Title").InnerText;
                units.MAJORPREFIX = node.SelectSingleNode("Major/prefix").InnerText;
                units.MAJORSUFFIX = node.SelectSingleNode("Major/suffix").InnerText;
                pNode = node.SelectSingleNode("Minor/unit");
                strBuffer = pNode.InnerText;
                if (strBuffer.Length == 0 || strBuffer.ToLower().Equals("none")) { units.MINORUNIT = 0; }
                else { units.MINORUNIT = SafeParseDecimal(strBuffer, _eNCultureInfo); }
                units.MINORTITLE = node.SelectSingleNode("Minor/Title").InnerText;
                units.MINORPREFIX = node.SelectSingleNode("Minor/prefix").InnerText;
                units.MINORSUFFIX = node.SelectSingleNode("Minor/suffix").InnerText;
                pNode = node.SelectSingleNode("SubMinor/unit");
                strBuffer = pNode.InnerText;
                if (strBuffer.Length == 0 || strBuffer.ToLower().Equals("none")) { units.SUBMINORUNIT = 0; }
                else { units.SUBMINORUNIT = SafeParseDecimal(strBuffer, _eNCultureInfo); }
                units.SUBMINORTITLE = node.SelectSingleNode("SubMinor/Title").InnerText;
                units.SUBMINORPREFIX = node.SelectSingleNode("SubMinor/prefix").InnerText;
                units.SUBMINORSUFFIX = node.SelectSingleNode("SubMinor/suffix").InnerText;
                pNode = node.SelectSingleNode("SubSubMinor/unit");
                strBuffer = pNode.InnerText;
                if (strBuffer.Length == 0 || strBuffer.ToLower().Equals("none")) { units.SUBSUBMINORUNIT = 0; }
                else { units.SUBSUBMINORUNIT = SafeParseDecimal(strBuffer, _eNCultureInfo); }
                units.SUBSUBMINORTITLE = node.SelectSingleNode("SubSubMinor/Title").InnerText;
                units.SUBSUBMINORPREFIX = node.SelectSingleNode("SubSubMinor/prefix").InnerText;
                units.SUBSUBMINORSUFFIX = node.SelectSingleNode("SubSubMinor/suffix").InnerText;
                units.TERMINATIONSTRING = node.SelectSingleNode("TerminationString").InnerText;
                units.UNITID = Guid.NewGuid();


            }
            else
            {
                // With no units row, the product below gets Guid.Empty as its UNITID.
                units = null;
            }


            // Step 6 CustomerFiles.CustomerFiles.PRODUCTINFORow
            WombatDao.CustomerFiles.CustomerFiles.PRODUCTINFORow productInfo = _customerFiles.PRODUCTINFO.NewPRODUCTINFORow();
            // The formula and the product share one new PRODUCTID, which also links every can-size
            // row.
            formula.PRODUCTID = productInfo.PRODUCTID = Guid.NewGuid();
            productInfo.UNITID = (units != null) ? units.UNITID : Guid.Empty;
            // The xml element 'PaintSource' is from orginal contractor import.                            
            node = docFormula.SelectSingleNode(".//DisplayData/PaintSource");
            productInfo.SUPPLIER = (node != null) ? node.InnerText : "";
            // Product elements are told apart by their ID attribute: 0 gives the use type, 1 the
            // sheen and 2 the product line.
            node = docFormula.SelectSingleNode(".//DisplayData/Product[@ID=\"0\"]");
            productInfo.USETYPE = (node != null) ? node.InnerText : "";
            node = docFormula.SelectSingleNode(".//DisplayData/Product[@ID=\"1\"]");
            productInfo.SHEEN = (node != null) ? node.InnerText : "";
            node = docFormula.SelectSingleNode(".//DisplayData/Product[@ID=\"2\"]");
            productInfo.PRODLINE = (node != null) ? node.InnerText : "";
            node = docFormula.SelectSingleNode(".//DisplayData/BaseName");
            productInfo.BASE = (node != null) ? node.InnerText : "";

            // Step 7 CustomerFiles.CustomerFiles.CANSIZERow
            XmlNodeList sizeList = docFormula.SelectNodes(".//Formula/CanSize");

            XmlNode pBaseName;
            WombatDao.CustomerFiles.CustomerFiles.CANSIZERow[] canSize;
            WombatDao.CustomerFiles.CustomerFiles.COLORANTRow[] colorant;

            // Without CanSize elements, the DAO receives null for both can sizes and colorants.
            if (sizeList == null || sizeList.Count == 0)
            {
                formula.DEFAULTCAN = "";
                canSize = null;
                colorant = null;
            }
            else
            {                
                
                // The first CanSize's Base replaces the BaseName read above, but only when it is
                // non-empty.
                pBaseName = sizeList.Item(0).SelectSingleNode("Base");
                if ((pBaseName != null) && (pBaseName.InnerText.Length > 0))
                {
                    productInfo.BASE = pBaseName.InnerText;
                }
                else if (productInfo.BASE == null)
                {
                    productInfo.BASE = "";
                }

                
                
                
                canSize = new WombatDao.CustomerFiles.CustomerFiles.CANSIZERow[sizeList.Count];

                int i;
                XmlNode pName, pVolume, pBarcode;
                bool defaultFound = false;
                string strBuffer;
                int defaultIndex = 0;
                for (i = 0; i < sizeList.Count; ++i)
                {
                    canSize[i] = _customerFiles.CANSIZE.NewCANSIZERow();
                    canSize[i].PRODUCTID = productInfo.PRODUCTID;
                    pName = sizeList.Item(i).SelectSingleNode("Name");
                    pVolume = sizeList.Item(i).SelectSingleNode("Volume");
                    pBarcode = sizeList.Item(i).SelectSingleNode("Barcode");
                    // The first CanSize whose "default" attribute equals TRUE in any case wins. If
                    // it has no Name, DEFAULTCAN is "" and defaultIndex stays 0.
                    strBuffer = ((XmlElement)sizeList[i]).GetAttribute("default");
                    if (!defaultFound && (String.Compare(strBuffer, "TRUE", true) == 0))
                    {
                        if (pName != null)
                        {
                            formula.DEFAULTCAN = pName.InnerText;
                            defaultIndex = i;
                        }
                        else
                        {
                            formula.DEFAULTCAN = "";
                        }
                        defaultFound = true;
                    }

                    node = sizeList.Item(i).SelectSingleNode("AlternateBaseName");
                    canSize[i].ALTBASE = (node != null) ? node.InnerText : "";
                    if (pVolume != null && pVolume.InnerText.Length > 0)
                    {
                        // Unlike the units above, Volume is parsed without a fallback, so
                        // non-numeric text throws and fails the formula.
                        canSize[i].BASEAMT = double.Parse(pVolume.InnerText, _eNCultureInfo);
                    }
                    else
                    {
                        canSize[i].BASEAMT = 0;
                    }
                    canSize[i].BARCODE = (pBarcode != null) ? pBarcode.InnerText : "";
                    canSize[i].CANSIZE = (pName != null) ? pName.InnerText : "";


                }

                if (!defaultFound)
                {
                    formula.DEFAULTCAN = "";
                }

                // use attributes of default can for some other values
                node = sizeList.Item(defaultIndex).SelectSingleNode("Volume");
                if (node != null && node.InnerText.Length > 0)
                {
                    formula.BASEAMT = double.Parse(node.InnerText, _eNCultureInfo);
                }
                else
                {
                    formula.BASEAMT = 0;
                }


                //STep 8: Covert Pigments 

                XmlNodeList pigmentList = sizeList.Item(defaultIndex).SelectNodes("./Pigment");
                colorant = new WombatDao.CustomerFiles.CustomerFiles.COLORANTRow[pigmentList.Count];
                for (int i2 = 0; i2 < pigmentList.Count; ++i2)
                {
                    colorant[i2] = _customerFiles.COLORANT.NewCOLORANTRow();
                    colorant[i2].FORMULAID = formula.FORMULAID;
                    // Each Pigment needs an ID attribute; a missing one throws here.
                    colorant[i2].PIGMENTID = pigmentList.Item(i2).Attributes.GetNamedItem("ID").InnerText;

                    node = pigmentList.Item(i2).SelectSingleNode("MajorAmount");
                    if (node != null && node.InnerText.Length > 0)
                    {
                        // Amounts must fit a 16-bit integer. For example, "40000" overflows and
                        // throws, failing the formula, while an empty or absent amount is stored
                        // as 0.
                        colorant[i2].MAJOR = Int16.Parse(node.InnerText, _eNCultureInfo);
                    }
                    else
                    {
                        colorant[i2].MAJOR = 0;
                    }
                    node = pigmentList.Item(i2).SelectSingleNode("MinorAmount");
                    if (node != null && node.InnerText.Length > 0)
                    {
                        colorant[i2].MINOR = Int16.Parse(node.InnerText, _eNCultureInfo);
                    }
                    else
                    {
                        colorant[i2].MINOR = 0;
                    }
                    node = pigmentList.Item(i2).SelectSingleNode("SubMinorAmount");
                    if (node != null && node.InnerText.Length > 0)
                    {
                        colorant[i2].SUBMINOR = Int16.Parse(node.InnerText, _eNCultureInfo);
                    }
                    else
                    {
                        colorant[i2].SUBMINOR = 0;
                    }
                    node = pigmentList.Item(i2).SelectSingleNode("SubSubMinorAmount");
                    if (node != null && node.InnerText.Length > 0)
                    {
                        colorant[i2].SUBSUBMINOR = Int16.Parse(node.InnerText, _eNCultureInfo);
                    }
                    else
                    {
                        colorant[i2].SUBSUBMINOR = 0;
                    }


                    // Configure the RGB pigment value (for GlobalViewLP display)
                    node = pigmentList.Item(i2).SelectSingleNode("RGB");
                    if (node != null && node.InnerText.Length > 0)
                    {
                        // ensure valid value exists.
                        if ((node.InnerText[0] == '#' && node.InnerText.Length == 7) || node.InnerText[0] != '#')
                        {
                            try
                            {
                                Color pigmentColor = ColorTranslator.FromHtml(node.InnerText);
                                colorant[i2].R = pigmentColor.R;
                                colorant[i2].G = pigmentColor.G;
                                colorant[i2].B = pigmentColor.B;
                            }
                            catch (Exception)
                            {
                                
                                colorant[i2].R = colorant[i2].G = colorant[i2].B = -1;
                            }
                        }
                        else
                        {

                            colorant[i2].R = colorant[i2].G = colorant[i2].B = -1;
                        }

                    }
                    else
                    {

                        colorant[i2].R = colorant[i2].G = colorant[i2].B = -1;

                    }

                }

            }

            //Finally, create the records!
            customerFilesDao.CreateColorRecord(_customerFiles, color, formula, canSize, productInfo, units, colorant, reflectances);



            // Always returns an empty string; failures surface only as exceptions.
            return "";
        }

        /// <summary>
        /// Any parse failure gives 0. Under en-US the comma is a thousands separator, so "1.5"
        /// gives 1.5 but "1,5" gives 15.
        /// </summary>
        private static float SafeParseFloat(string strBuffer, IFormatProvider oENCultureInfo)
        {
            try
            {
                return float.Parse(strBuffer, oENCultureInfo);
            }
            catch
            {
                return 0.0f;
            }
        }

        /// <summary>
        /// Same fallback as SafeParseFloat but returns a decimal; unparseable text such as "abc"
        /// gives 0.
        /// </summary>
        private static decimal SafeParseDecimal(string strBuffer, IFormatProvider oENCultureInfo)
        {
            try
            {
                return decimal.Parse(strBuffer, oENCultureInfo);
            }
            catch
            {
                return 0;
            }
        }
    }
}
