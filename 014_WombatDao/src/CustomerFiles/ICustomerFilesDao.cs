/*
 * Declares the data-access contract for customer records and their saved formulas, all typed
 * against the CustomerFiles dataset. It covers adding, finding, updating and deleting customers
 * and formulas, plus their colorants, can sizes, colors, barcodes, counts and bulk clears.
 * GetFormulasForCustomer and GetColorForFormulaId return nothing and take a CustomerFiles
 * instance, so that instance is the only caller-supplied place for what they read. The interface
 * extends ICustomerFileInfo, so an implementation must also provide that contract's members.
 */
using System;
using System.Collections.Generic;
using Wombat.CustomerFiles;
using SoldaTix;
using SoldaTix.CanSizes;
using WombatLegacy.Printer;

namespace WombatDao.CustomerFiles
{
    public interface ICustomerFilesDao : ICustomerFileInfo
    {
        CustomerFiles.CUSTOMERRow AddNewCustomer(string lastName, string firstName, string phoneNumber);

        /// <summary>
        /// Overload of the three-argument AddNewCustomer that also takes contractor, address, email
        /// and record index values.
        /// </summary>
        CustomerFiles.CUSTOMERRow AddNewCustomer(string lastName, string firstName, string phoneNumber,
                                                                 string contractor, string citystatezip, string street,
                                                                 string email, string recordindex);

        /// <summary>
        /// Links the new formula row to its owner through customerID. Can size, part number and
        /// version details come in as separate arguments.
        /// </summary>
        CustomerFiles.FORMULARow AddFormula(IFormulaColorItem formulaColorItem,
                                                            IAvailableCanSizes availableCanSizes, Guid customerID,
                                                            bool autoFormula, string partNumber, string version);

        CustomerFiles.CUSTOMERDataTable GetAllCustomers();

        CustomerFiles.FORMULAWithCustomerIDDataTable GetAllFormulas();

        void UpdateCustomers();

        /// <summary>
        /// Returns void, so results can only reach the caller through the passed customerFiles
        /// object.
        /// </summary>
        void GetFormulasForCustomer(Guid customerID, CustomerFiles customerFiles);

        void UpdateFormulas(CustomerFiles.CustomerFormulaViewRow customerFiles);

        void DeleteFormula(Guid formulaID);

        IFormulaColorItem GetFormula(Guid formulaID, CustomerFiles customerFiles);

        void GetColorForFormulaId(Guid colorId, CustomerFiles customerFiles);

        CustomerFiles.FORMULADataTable FindFormulaCodesLike(string formulaCode);

        CustomerFiles.CUSTOMERDataTable GetCustomerForFormulaID(Guid formulaid);

        List<IColorant> GetColorantsForFormula(Guid formulaID);

        bool IsSavedDatabaseInstalledForFormula(Guid formulaID);

        Guid GetCustomerIDForCustomer(ICustomer customer);

        CustomerFiles.CUSTOMERRow GetCustomerForCustomerID(Guid customerID);

        CustomerFiles.AVAILABLECANSIZESDataTable GetAllAvailableCansForProductID(Guid productID);

        IList<ICanSize> GetCansizesForFormula(Guid formulaID);

        /// <summary>
        /// Takes two colorant lists, colorants and list, along with a collection part number and
        /// the database partNumber and version.
        /// </summary>
        void AddColorantsToDatabase(List<IColorant> colorants, string colorCollectionPartNumber, List<IColorant> list,string partNumber, string version);

        void ClearAllCustomerFiles();

        void DeleteCustomerFormulasBeforeDate(DateTime selectedDeleteDate);

        void UpdateFormulaFor(IFormulaColorItem formulaColorItem);

        /// <summary>
        /// formulaName defaults to null when omitted. The new row is derived from the existing
        /// formulaid, with the given pigment quantities and customer.
        /// </summary>
        CustomerFiles.FORMULARow AddNewFormulaBasedOnFormulaWithPigments(Guid formulaid, List<IPigment> pigmentQuantityList,
                                                     Guid customerid, CustomerFiles formulasForCurrentCustomer, string formulaName = null);

        /// <summary>
        /// baseIdentifierName is typed as float despite its name.
        /// </summary>
        string GetBarcodeForFormula(Guid customerFileID, float baseIdentifierName);

        IList<FormulaCodeSearchResult> GetAllFormulasWithFormulaCode(string formulaCode);

        /// <summary>
        /// Takes one row each for color, formula, product info and units, plus arrays of can size
        /// and colorant rows and a list of reflectance rows. The bool return reports the outcome.
        /// </summary>
        bool CreateColorRecord(CustomerFiles customerFiles, CustomerFiles.COLORRow oColor,
                               CustomerFiles.FORMULARow oFormula, CustomerFiles.CANSIZERow[] oCanSizeRows,
                               CustomerFiles.PRODUCTINFORow oProductInfo, CustomerFiles.UNITSRow oUnits,
                               CustomerFiles.COLORANTRow[] oColorants, List<CustomerFiles.REFLECTANCESRow> oRefl);

        int GetCustomerCount();

        int GetFormulaCount();

        /// <summary>
        /// Overload of GetFormula that looks up by a view row instead of a Guid.
        /// </summary>
        IFormulaColorItem GetFormula(CustomerFiles.CustomerFormulaViewRow formulaId, CustomerFiles customerFiles);

        void UpdateConnectedServer(string input);
    }
}
