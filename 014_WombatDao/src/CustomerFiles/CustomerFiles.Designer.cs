// Typed DataSet CustomerFiles and its TableAdapters, written in place of the DataSet designer's generated code (no .xsd was in the tree): the tables, columns and queries that WombatDao and CustomerFiles use.
using System;
using System.Data;

namespace WombatDao.CustomerFiles
{
    public partial class CustomerFiles : DataSet
    {
        public CustomerFiles()
        {
            DataSetName = "CustomerFiles";
            Tables.Add(CUSTOMER = new CUSTOMERDataTable());
            Tables.Add(COLOR = new COLORDataTable());
            Tables.Add(FORMULA = new FORMULADataTable());
            Tables.Add(FORMULAWithCustomerID = new FORMULAWithCustomerIDDataTable());
            Tables.Add(PRODUCTINFO = new PRODUCTINFODataTable());
            Tables.Add(CANSIZE = new CANSIZEDataTable());
            Tables.Add(AVAILABLECANSIZES = new AVAILABLECANSIZESDataTable());
            Tables.Add(CanSizeView = new CanSizeViewDataTable());
            Tables.Add(UNITS = new UNITSDataTable());
            Tables.Add(COLORANT = new COLORANTDataTable());
            Tables.Add(ALLCOLORANTS = new ALLCOLORANTSDataTable());
            Tables.Add(REFLECTANCES = new REFLECTANCESDataTable());
            Tables.Add(CustomerFormulaView = new CustomerFormulaViewDataTable());
        }

        public CUSTOMERDataTable CUSTOMER { get; private set; }
        public COLORDataTable COLOR { get; private set; }
        public FORMULADataTable FORMULA { get; private set; }
        public FORMULAWithCustomerIDDataTable FORMULAWithCustomerID { get; private set; }
        public PRODUCTINFODataTable PRODUCTINFO { get; private set; }
        public CANSIZEDataTable CANSIZE { get; private set; }
        public AVAILABLECANSIZESDataTable AVAILABLECANSIZES { get; private set; }
        public CanSizeViewDataTable CanSizeView { get; private set; }
        public UNITSDataTable UNITS { get; private set; }
        public COLORANTDataTable COLORANT { get; private set; }
        public ALLCOLORANTSDataTable ALLCOLORANTS { get; private set; }
        public REFLECTANCESDataTable REFLECTANCES { get; private set; }
        public CustomerFormulaViewDataTable CustomerFormulaView { get; private set; }

        public partial class CUSTOMERDataTable : TypedTable<CUSTOMERRow>
        {
            public CUSTOMERDataTable() : base("CUSTOMER", "CUSTOMERID", typeof(System.Guid), 0, "LASTNAME", typeof(string), 50, "FIRSTNAME", typeof(string), 50, "PHONENUMBER", typeof(string), 50, "CONTRACTOR", typeof(bool), 0, "CITYSTATEZIP", typeof(string), 100, "STREET", typeof(string), 100, "EMAIL", typeof(string), 100, "CREATIONDATE", typeof(System.DateTime), 0, "IMPORTDATE", typeof(System.DateTime), 0)
            {
            }
            public CUSTOMERRow NewCUSTOMERRow() { return NewTypedRow(); }
            public void AddCUSTOMERRow(CUSTOMERRow row) { Rows.Add(row); }
        }

        public partial class CUSTOMERRow : TypedRow
        {
            internal CUSTOMERRow(DataRowBuilder builder) : base(builder)
            {
            }
            public System.Guid CUSTOMERID { get { return Get<System.Guid>("CUSTOMERID"); } set { Set("CUSTOMERID", value); } }
            public string LASTNAME { get { return Get<string>("LASTNAME"); } set { Set("LASTNAME", value); } }
            public bool IsLASTNAMENull() { return IsNull("LASTNAME"); }
            public string FIRSTNAME { get { return Get<string>("FIRSTNAME"); } set { Set("FIRSTNAME", value); } }
            public string PHONENUMBER { get { return Get<string>("PHONENUMBER"); } set { Set("PHONENUMBER", value); } }
            public bool CONTRACTOR { get { return Get<bool>("CONTRACTOR"); } set { Set("CONTRACTOR", value); } }
            public string CITYSTATEZIP { get { return Get<string>("CITYSTATEZIP"); } set { Set("CITYSTATEZIP", value); } }
            public string STREET { get { return Get<string>("STREET"); } set { Set("STREET", value); } }
            public string EMAIL { get { return Get<string>("EMAIL"); } set { Set("EMAIL", value); } }
            public System.DateTime CREATIONDATE { get { return Get<System.DateTime>("CREATIONDATE"); } set { Set("CREATIONDATE", value); } }
            public System.DateTime IMPORTDATE { get { return Get<System.DateTime>("IMPORTDATE"); } set { Set("IMPORTDATE", value); } }
        }

        public partial class COLORDataTable : TypedTable<COLORRow>
        {
            public COLORDataTable() : base("COLOR", "COLORID", typeof(System.Guid), 0, "CUSTOMERID", typeof(System.Guid), 0, "R", typeof(int), 0, "G", typeof(int), 0, "B", typeof(int), 0)
            {
            }
            public COLORRow NewCOLORRow() { return NewTypedRow(); }
            public void AddCOLORRow(COLORRow row) { Rows.Add(row); }
        }

        public partial class COLORRow : TypedRow
        {
            internal COLORRow(DataRowBuilder builder) : base(builder)
            {
            }
            public System.Guid COLORID { get { return Get<System.Guid>("COLORID"); } set { Set("COLORID", value); } }
            public System.Guid CUSTOMERID { get { return Get<System.Guid>("CUSTOMERID"); } set { Set("CUSTOMERID", value); } }
            public int R { get { return Get<int>("R"); } set { Set("R", value); } }
            public bool IsRNull() { return IsNull("R"); }
            public int G { get { return Get<int>("G"); } set { Set("G", value); } }
            public bool IsGNull() { return IsNull("G"); }
            public int B { get { return Get<int>("B"); } set { Set("B", value); } }
            public bool IsBNull() { return IsNull("B"); }
        }

        public partial class FORMULADataTable : TypedTable<FORMULARow>
        {
            public FORMULADataTable() : base("FORMULA", "FORMULAID", typeof(System.Guid), 0, "COLORID", typeof(System.Guid), 0, "PRODUCTID", typeof(System.Guid), 0, "AUTOFORMULACODE", typeof(bool), 0, "BASEAMT", typeof(double), 0, "FORMULACODE", typeof(string), 50, "JOBDESC", typeof(string), 255, "COLORDESC", typeof(string), 255, "STOREID", typeof(string), 50, "NOTES", typeof(string), 1000, "DATETIME", typeof(System.DateTime), 0, "COLORNAME", typeof(string), 100, "COLORNUMBER", typeof(string), 100, "COLORSRC", typeof(string), 100, "ILLUMINANT", typeof(short), 0, "MODE", typeof(string), 50, "DEFAULTCAN", typeof(string), 50, "DATABASEPARTNUMBER", typeof(string), 50, "DATABASEVERSIONNUMBER", typeof(string), 50, "COLORANTFILE", typeof(string), 255)
            {
            }
            public DataColumn JOBDESCColumn { get { return Columns["JOBDESC"]; } }
            public DataColumn NOTESColumn { get { return Columns["NOTES"]; } }
            public FORMULARow NewFORMULARow() { return NewTypedRow(); }
            public void AddFORMULARow(FORMULARow row) { Rows.Add(row); }
        }

        public partial class FORMULARow : TypedRow
        {
            internal FORMULARow(DataRowBuilder builder) : base(builder)
            {
            }
            public System.Guid FORMULAID { get { return Get<System.Guid>("FORMULAID"); } set { Set("FORMULAID", value); } }
            public System.Guid COLORID { get { return Get<System.Guid>("COLORID"); } set { Set("COLORID", value); } }
            public System.Guid PRODUCTID { get { return Get<System.Guid>("PRODUCTID"); } set { Set("PRODUCTID", value); } }
            public bool AUTOFORMULACODE { get { return Get<bool>("AUTOFORMULACODE"); } set { Set("AUTOFORMULACODE", value); } }
            public double BASEAMT { get { return Get<double>("BASEAMT"); } set { Set("BASEAMT", value); } }
            public string FORMULACODE { get { return Get<string>("FORMULACODE"); } set { Set("FORMULACODE", value); } }
            public bool IsFORMULACODENull() { return IsNull("FORMULACODE"); }
            public string JOBDESC { get { return Get<string>("JOBDESC"); } set { Set("JOBDESC", value); } }
            public bool IsJOBDESCNull() { return IsNull("JOBDESC"); }
            public string COLORDESC { get { return Get<string>("COLORDESC"); } set { Set("COLORDESC", value); } }
            public bool IsCOLORDESCNull() { return IsNull("COLORDESC"); }
            public string STOREID { get { return Get<string>("STOREID"); } set { Set("STOREID", value); } }
            public string NOTES { get { return Get<string>("NOTES"); } set { Set("NOTES", value); } }
            public bool IsNOTESNull() { return IsNull("NOTES"); }
            public System.DateTime DATETIME { get { return Get<System.DateTime>("DATETIME"); } set { Set("DATETIME", value); } }
            public string COLORNAME { get { return Get<string>("COLORNAME"); } set { Set("COLORNAME", value); } }
            public string COLORNUMBER { get { return Get<string>("COLORNUMBER"); } set { Set("COLORNUMBER", value); } }
            public string COLORSRC { get { return Get<string>("COLORSRC"); } set { Set("COLORSRC", value); } }
            public short ILLUMINANT { get { return Get<short>("ILLUMINANT"); } set { Set("ILLUMINANT", value); } }
            public string MODE { get { return Get<string>("MODE"); } set { Set("MODE", value); } }
            public string DEFAULTCAN { get { return Get<string>("DEFAULTCAN"); } set { Set("DEFAULTCAN", value); } }
            public string DATABASEPARTNUMBER { get { return Get<string>("DATABASEPARTNUMBER"); } set { Set("DATABASEPARTNUMBER", value); } }
            public bool IsDATABASEPARTNUMBERNull() { return IsNull("DATABASEPARTNUMBER"); }
            public string DATABASEVERSIONNUMBER { get { return Get<string>("DATABASEVERSIONNUMBER"); } set { Set("DATABASEVERSIONNUMBER", value); } }
            public bool IsDATABASEVERSIONNUMBERNull() { return IsNull("DATABASEVERSIONNUMBER"); }
            public string COLORANTFILE { get { return Get<string>("COLORANTFILE"); } set { Set("COLORANTFILE", value); } }
            public bool IsCOLORANTFILENull() { return IsNull("COLORANTFILE"); }
        }

        public partial class FORMULAWithCustomerIDDataTable : TypedTable<FORMULAWithCustomerIDRow>
        {
            public FORMULAWithCustomerIDDataTable() : base("FORMULAWithCustomerID", "FORMULAID", typeof(System.Guid), 0, "CUSTOMERID", typeof(System.Guid), 0, "COLORID", typeof(System.Guid), 0, "FORMULACODE", typeof(string), 50, "COLORNAME", typeof(string), 100, "COLORNUMBER", typeof(string), 100, "DATETIME", typeof(System.DateTime), 0, "DATABASEPARTNUMBER", typeof(string), 50, "DATABASEVERSIONNUMBER", typeof(string), 50)
            {
            }
            public FORMULAWithCustomerIDRow NewFORMULAWithCustomerIDRow() { return NewTypedRow(); }
            public void AddFORMULAWithCustomerIDRow(FORMULAWithCustomerIDRow row) { Rows.Add(row); }
        }

        public partial class FORMULAWithCustomerIDRow : TypedRow
        {
            internal FORMULAWithCustomerIDRow(DataRowBuilder builder) : base(builder)
            {
            }
            public System.Guid FORMULAID { get { return Get<System.Guid>("FORMULAID"); } set { Set("FORMULAID", value); } }
            public System.Guid CUSTOMERID { get { return Get<System.Guid>("CUSTOMERID"); } set { Set("CUSTOMERID", value); } }
            public System.Guid COLORID { get { return Get<System.Guid>("COLORID"); } set { Set("COLORID", value); } }
            public string FORMULACODE { get { return Get<string>("FORMULACODE"); } set { Set("FORMULACODE", value); } }
            public bool IsFORMULACODENull() { return IsNull("FORMULACODE"); }
            public string COLORNAME { get { return Get<string>("COLORNAME"); } set { Set("COLORNAME", value); } }
            public string COLORNUMBER { get { return Get<string>("COLORNUMBER"); } set { Set("COLORNUMBER", value); } }
            public System.DateTime DATETIME { get { return Get<System.DateTime>("DATETIME"); } set { Set("DATETIME", value); } }
            public string DATABASEPARTNUMBER { get { return Get<string>("DATABASEPARTNUMBER"); } set { Set("DATABASEPARTNUMBER", value); } }
            public bool IsDATABASEPARTNUMBERNull() { return IsNull("DATABASEPARTNUMBER"); }
            public string DATABASEVERSIONNUMBER { get { return Get<string>("DATABASEVERSIONNUMBER"); } set { Set("DATABASEVERSIONNUMBER", value); } }
            public bool IsDATABASEVERSIONNUMBERNull() { return IsNull("DATABASEVERSIONNUMBER"); }
        }

        public partial class PRODUCTINFODataTable : TypedTable<PRODUCTINFORow>
        {
            public PRODUCTINFODataTable() : base("PRODUCTINFO", "PRODUCTID", typeof(System.Guid), 0, "UNITID", typeof(System.Guid), 0, "SUPPLIER", typeof(string), 100, "USETYPE", typeof(string), 100, "SHEEN", typeof(string), 100, "PRODLINE", typeof(string), 100, "BASE", typeof(string), 100, "BASE803ID", typeof(int), 0, "CALSETID", typeof(int), 0, "WHILECOLORANTID", typeof(int), 0, "TOPOFFCOLORANTID", typeof(int), 0, "OVERFILLPERCENT", typeof(double), 0, "PREFILLPERCENT", typeof(double), 0)
            {
            }
            public PRODUCTINFORow NewPRODUCTINFORow() { return NewTypedRow(); }
            public void AddPRODUCTINFORow(PRODUCTINFORow row) { Rows.Add(row); }
        }

        public partial class PRODUCTINFORow : TypedRow
        {
            internal PRODUCTINFORow(DataRowBuilder builder) : base(builder)
            {
            }
            public System.Guid PRODUCTID { get { return Get<System.Guid>("PRODUCTID"); } set { Set("PRODUCTID", value); } }
            public System.Guid UNITID { get { return Get<System.Guid>("UNITID"); } set { Set("UNITID", value); } }
            public string SUPPLIER { get { return Get<string>("SUPPLIER"); } set { Set("SUPPLIER", value); } }
            public string USETYPE { get { return Get<string>("USETYPE"); } set { Set("USETYPE", value); } }
            public bool IsUSETYPENull() { return IsNull("USETYPE"); }
            public string SHEEN { get { return Get<string>("SHEEN"); } set { Set("SHEEN", value); } }
            public bool IsSHEENNull() { return IsNull("SHEEN"); }
            public string PRODLINE { get { return Get<string>("PRODLINE"); } set { Set("PRODLINE", value); } }
            public bool IsPRODLINENull() { return IsNull("PRODLINE"); }
            public string BASE { get { return Get<string>("BASE"); } set { Set("BASE", value); } }
            public int BASE803ID { get { return Get<int>("BASE803ID"); } set { Set("BASE803ID", value); } }
            public bool IsBASE803IDNull() { return IsNull("BASE803ID"); }
            public int CALSETID { get { return Get<int>("CALSETID"); } set { Set("CALSETID", value); } }
            public int WHILECOLORANTID { get { return Get<int>("WHILECOLORANTID"); } set { Set("WHILECOLORANTID", value); } }
            public int TOPOFFCOLORANTID { get { return Get<int>("TOPOFFCOLORANTID"); } set { Set("TOPOFFCOLORANTID", value); } }
            public double OVERFILLPERCENT { get { return Get<double>("OVERFILLPERCENT"); } set { Set("OVERFILLPERCENT", value); } }
            public double PREFILLPERCENT { get { return Get<double>("PREFILLPERCENT"); } set { Set("PREFILLPERCENT", value); } }
        }

        public partial class CANSIZEDataTable : TypedTable<CANSIZERow>
        {
            public CANSIZEDataTable() : base("CANSIZE", "PRODUCTID", typeof(System.Guid), 0, "CANSIZE", typeof(string), 50, "BASEAMT", typeof(double), 0, "BARCODE", typeof(string), 50, "ALTBASE", typeof(string), 100)
            {
            }
            public CANSIZERow NewCANSIZERow() { return NewTypedRow(); }
            public void AddCANSIZERow(CANSIZERow row) { Rows.Add(row); }
        }

        public partial class CANSIZERow : TypedRow
        {
            internal CANSIZERow(DataRowBuilder builder) : base(builder)
            {
            }
            public System.Guid PRODUCTID { get { return Get<System.Guid>("PRODUCTID"); } set { Set("PRODUCTID", value); } }
            public string CANSIZE { get { return Get<string>("CANSIZE"); } set { Set("CANSIZE", value); } }
            public double BASEAMT { get { return Get<double>("BASEAMT"); } set { Set("BASEAMT", value); } }
            public string BARCODE { get { return Get<string>("BARCODE"); } set { Set("BARCODE", value); } }
            public bool IsBARCODENull() { return IsNull("BARCODE"); }
            public string ALTBASE { get { return Get<string>("ALTBASE"); } set { Set("ALTBASE", value); } }
            public bool IsALTBASENull() { return IsNull("ALTBASE"); }
        }

        public partial class AVAILABLECANSIZESDataTable : TypedTable<AVAILABLECANSIZESRow>
        {
            public AVAILABLECANSIZESDataTable() : base("AVAILABLECANSIZES", "PRODUCTID", typeof(System.Guid), 0, "CANSIZE", typeof(string), 50, "BASEAMT", typeof(double), 0, "BARCODE", typeof(string), 50)
            {
            }
            public AVAILABLECANSIZESRow NewAVAILABLECANSIZESRow() { return NewTypedRow(); }
            public void AddAVAILABLECANSIZESRow(AVAILABLECANSIZESRow row) { Rows.Add(row); }
        }

        public partial class AVAILABLECANSIZESRow : TypedRow
        {
            internal AVAILABLECANSIZESRow(DataRowBuilder builder) : base(builder)
            {
            }
            public System.Guid PRODUCTID { get { return Get<System.Guid>("PRODUCTID"); } set { Set("PRODUCTID", value); } }
            public string CANSIZE { get { return Get<string>("CANSIZE"); } set { Set("CANSIZE", value); } }
            public double BASEAMT { get { return Get<double>("BASEAMT"); } set { Set("BASEAMT", value); } }
            public string BARCODE { get { return Get<string>("BARCODE"); } set { Set("BARCODE", value); } }
            public bool IsBARCODENull() { return IsNull("BARCODE"); }
        }

        public partial class CanSizeViewDataTable : TypedTable<CanSizeViewRow>
        {
            public CanSizeViewDataTable() : base("CanSizeView", "FORMULAID", typeof(System.Guid), 0, "CANSIZE", typeof(string), 50, "BASEAMT", typeof(double), 0, "CanSizeCanSize", typeof(string), 50, "CanSizeBaseAmt", typeof(double), 0, "BARCODE", typeof(string), 50)
            {
            }
            public CanSizeViewRow NewCanSizeViewRow() { return NewTypedRow(); }
            public void AddCanSizeViewRow(CanSizeViewRow row) { Rows.Add(row); }
        }

        public partial class CanSizeViewRow : TypedRow
        {
            internal CanSizeViewRow(DataRowBuilder builder) : base(builder)
            {
            }
            public System.Guid FORMULAID { get { return Get<System.Guid>("FORMULAID"); } set { Set("FORMULAID", value); } }
            public string CANSIZE { get { return Get<string>("CANSIZE"); } set { Set("CANSIZE", value); } }
            public double BASEAMT { get { return Get<double>("BASEAMT"); } set { Set("BASEAMT", value); } }
            public string CanSizeCanSize { get { return Get<string>("CanSizeCanSize"); } set { Set("CanSizeCanSize", value); } }
            public double CanSizeBaseAmt { get { return Get<double>("CanSizeBaseAmt"); } set { Set("CanSizeBaseAmt", value); } }
            public string BARCODE { get { return Get<string>("BARCODE"); } set { Set("BARCODE", value); } }
            public bool IsBARCODENull() { return IsNull("BARCODE"); }
        }

        public partial class UNITSDataTable : TypedTable<UNITSRow>
        {
            public UNITSDataTable() : base("UNITS", "UNITID", typeof(System.Guid), 0, "MAJORTITLE", typeof(string), 50, "MAJORUNIT", typeof(double), 0, "MAJORPREFIX", typeof(string), 20, "MAJORSUFFIX", typeof(string), 20, "MINORTITLE", typeof(string), 50, "MINORUNIT", typeof(decimal), 0, "MINORPREFIX", typeof(string), 20, "MINORSUFFIX", typeof(string), 20, "SUBMINORTITLE", typeof(string), 50, "SUBMINORUNIT", typeof(decimal), 0, "SUBMINORPREFIX", typeof(string), 20, "SUBMINORSUFFIX", typeof(string), 20, "SUBSUBMINORTITLE", typeof(string), 50, "SUBSUBMINORUNIT", typeof(decimal), 0, "SUBSUBMINORPREFIX", typeof(string), 20, "SUBSUBMINORSUFFIX", typeof(string), 20, "TERMINATIONSTRING", typeof(string), 20)
            {
            }
            public UNITSRow NewUNITSRow() { return NewTypedRow(); }
            public void AddUNITSRow(UNITSRow row) { Rows.Add(row); }
        }

        public partial class UNITSRow : TypedRow
        {
            internal UNITSRow(DataRowBuilder builder) : base(builder)
            {
            }
            public System.Guid UNITID { get { return Get<System.Guid>("UNITID"); } set { Set("UNITID", value); } }
            public string MAJORTITLE { get { return Get<string>("MAJORTITLE"); } set { Set("MAJORTITLE", value); } }
            public double MAJORUNIT { get { return Get<double>("MAJORUNIT"); } set { Set("MAJORUNIT", value); } }
            public string MAJORPREFIX { get { return Get<string>("MAJORPREFIX"); } set { Set("MAJORPREFIX", value); } }
            public string MAJORSUFFIX { get { return Get<string>("MAJORSUFFIX"); } set { Set("MAJORSUFFIX", value); } }
            public string MINORTITLE { get { return Get<string>("MINORTITLE"); } set { Set("MINORTITLE", value); } }
            public decimal MINORUNIT { get { return Get<decimal>("MINORUNIT"); } set { Set("MINORUNIT", value); } }
            public string MINORPREFIX { get { return Get<string>("MINORPREFIX"); } set { Set("MINORPREFIX", value); } }
            public string MINORSUFFIX { get { return Get<string>("MINORSUFFIX"); } set { Set("MINORSUFFIX", value); } }
            public string SUBMINORTITLE { get { return Get<string>("SUBMINORTITLE"); } set { Set("SUBMINORTITLE", value); } }
            public decimal SUBMINORUNIT { get { return Get<decimal>("SUBMINORUNIT"); } set { Set("SUBMINORUNIT", value); } }
            public string SUBMINORPREFIX { get { return Get<string>("SUBMINORPREFIX"); } set { Set("SUBMINORPREFIX", value); } }
            public string SUBMINORSUFFIX { get { return Get<string>("SUBMINORSUFFIX"); } set { Set("SUBMINORSUFFIX", value); } }
            public string SUBSUBMINORTITLE { get { return Get<string>("SUBSUBMINORTITLE"); } set { Set("SUBSUBMINORTITLE", value); } }
            public decimal SUBSUBMINORUNIT { get { return Get<decimal>("SUBSUBMINORUNIT"); } set { Set("SUBSUBMINORUNIT", value); } }
            public string SUBSUBMINORPREFIX { get { return Get<string>("SUBSUBMINORPREFIX"); } set { Set("SUBSUBMINORPREFIX", value); } }
            public string SUBSUBMINORSUFFIX { get { return Get<string>("SUBSUBMINORSUFFIX"); } set { Set("SUBSUBMINORSUFFIX", value); } }
            public string TERMINATIONSTRING { get { return Get<string>("TERMINATIONSTRING"); } set { Set("TERMINATIONSTRING", value); } }
        }

        public partial class COLORANTDataTable : TypedTable<COLORANTRow>
        {
            public COLORANTDataTable() : base("COLORANT", "FORMULAID", typeof(System.Guid), 0, "PIGMENTID", typeof(string), 50, "MAJOR", typeof(short), 0, "MINOR", typeof(short), 0, "SUBMINOR", typeof(short), 0, "SUBSUBMINOR", typeof(short), 0, "R", typeof(int), 0, "G", typeof(int), 0, "B", typeof(int), 0)
            {
            }
            public DataColumn PIGMENTIDColumn { get { return Columns["PIGMENTID"]; } }
            public COLORANTRow NewCOLORANTRow() { return NewTypedRow(); }
            public void AddCOLORANTRow(COLORANTRow row) { Rows.Add(row); }
        }

        public partial class COLORANTRow : TypedRow
        {
            internal COLORANTRow(DataRowBuilder builder) : base(builder)
            {
            }
            public System.Guid FORMULAID { get { return Get<System.Guid>("FORMULAID"); } set { Set("FORMULAID", value); } }
            public string PIGMENTID { get { return Get<string>("PIGMENTID"); } set { Set("PIGMENTID", value); } }
            public short MAJOR { get { return Get<short>("MAJOR"); } set { Set("MAJOR", value); } }
            public short MINOR { get { return Get<short>("MINOR"); } set { Set("MINOR", value); } }
            public short SUBMINOR { get { return Get<short>("SUBMINOR"); } set { Set("SUBMINOR", value); } }
            public short SUBSUBMINOR { get { return Get<short>("SUBSUBMINOR"); } set { Set("SUBSUBMINOR", value); } }
            public int R { get { return Get<int>("R"); } set { Set("R", value); } }
            public bool IsRNull() { return IsNull("R"); }
            public int G { get { return Get<int>("G"); } set { Set("G", value); } }
            public bool IsGNull() { return IsNull("G"); }
            public int B { get { return Get<int>("B"); } set { Set("B", value); } }
            public bool IsBNull() { return IsNull("B"); }
        }

        public partial class ALLCOLORANTSDataTable : TypedTable<ALLCOLORANTSRow>
        {
            public ALLCOLORANTSDataTable() : base("ALLCOLORANTS", "ColorantID", typeof(System.Guid), 0, "DATABASEPARTNUMBER", typeof(string), 50, "DATABASEVERSIONNUMBER", typeof(string), 50, "PIGMENTID", typeof(string), 50, "R", typeof(int), 0, "G", typeof(int), 0, "B", typeof(int), 0)
            {
            }
            public DataColumn PIGMENTIDColumn { get { return Columns["PIGMENTID"]; } }
            public ALLCOLORANTSRow NewALLCOLORANTSRow() { return NewTypedRow(); }
            public void AddALLCOLORANTSRow(ALLCOLORANTSRow row) { Rows.Add(row); }
        }

        public partial class ALLCOLORANTSRow : TypedRow
        {
            internal ALLCOLORANTSRow(DataRowBuilder builder) : base(builder)
            {
            }
            public System.Guid ColorantID { get { return Get<System.Guid>("ColorantID"); } set { Set("ColorantID", value); } }
            public string DATABASEPARTNUMBER { get { return Get<string>("DATABASEPARTNUMBER"); } set { Set("DATABASEPARTNUMBER", value); } }
            public bool IsDATABASEPARTNUMBERNull() { return IsNull("DATABASEPARTNUMBER"); }
            public string DATABASEVERSIONNUMBER { get { return Get<string>("DATABASEVERSIONNUMBER"); } set { Set("DATABASEVERSIONNUMBER", value); } }
            public bool IsDATABASEVERSIONNUMBERNull() { return IsNull("DATABASEVERSIONNUMBER"); }
            public string PIGMENTID { get { return Get<string>("PIGMENTID"); } set { Set("PIGMENTID", value); } }
            public int R { get { return Get<int>("R"); } set { Set("R", value); } }
            public bool IsRNull() { return IsNull("R"); }
            public int G { get { return Get<int>("G"); } set { Set("G", value); } }
            public bool IsGNull() { return IsNull("G"); }
            public int B { get { return Get<int>("B"); } set { Set("B", value); } }
            public bool IsBNull() { return IsNull("B"); }
        }

        public partial class REFLECTANCESDataTable : TypedTable<REFLECTANCESRow>
        {
            public REFLECTANCESDataTable() : base("REFLECTANCES", "ColorID", typeof(System.Guid), 0, "Type", typeof(short), 0, "Wavelength", typeof(string), 10, "Value", typeof(double), 0)
            {
            }
            public REFLECTANCESRow NewREFLECTANCESRow() { return NewTypedRow(); }
            public void AddREFLECTANCESRow(REFLECTANCESRow row) { Rows.Add(row); }
        }

        public partial class REFLECTANCESRow : TypedRow
        {
            internal REFLECTANCESRow(DataRowBuilder builder) : base(builder)
            {
            }
            public System.Guid ColorID { get { return Get<System.Guid>("ColorID"); } set { Set("ColorID", value); } }
            public short Type { get { return Get<short>("Type"); } set { Set("Type", value); } }
            public string Wavelength { get { return Get<string>("Wavelength"); } set { Set("Wavelength", value); } }
            public double Value { get { return Get<double>("Value"); } set { Set("Value", value); } }
        }

        public partial class CustomerFormulaViewDataTable : TypedTable<CustomerFormulaViewRow>
        {
            public CustomerFormulaViewDataTable() : base("CustomerFormulaView", "FORMULAID", typeof(System.Guid), 0, "CUSTOMERID", typeof(System.Guid), 0, "COLORID", typeof(System.Guid), 0, "UNITID", typeof(System.Guid), 0, "ILLUMINANT", typeof(short), 0, "LASTNAME", typeof(string), 50, "FIRSTNAME", typeof(string), 50, "COLORDESC", typeof(string), 255, "COLORNAME", typeof(string), 100, "COLORNUMBER", typeof(string), 100, "COLORSRC", typeof(string), 100, "SUPPLIER", typeof(string), 100, "BASE", typeof(string), 100, "ALTBASE", typeof(string), 100, "PRODLINE", typeof(string), 100, "SHEEN", typeof(string), 100, "USETYPE", typeof(string), 100, "CANSIZE", typeof(string), 50, "DEFAULTCAN", typeof(string), 50, "MODE", typeof(string), 50, "FORMULACODE", typeof(string), 50, "BARCODE", typeof(string), 50, "COLORANTFILE", typeof(string), 255, "DATABASEPARTNUMBER", typeof(string), 50, "DATABASEVERSIONNUMBER", typeof(string), 50, "BASEAMT", typeof(double), 0, "R", typeof(int), 0, "G", typeof(int), 0, "B", typeof(int), 0, "AUTOFORMULACODE", typeof(bool), 0, "BASE803ID", typeof(int), 0, "CALSETID", typeof(int), 0, "WHILECOLORANTID", typeof(int), 0, "TOPOFFCOLORANTID", typeof(int), 0, "OVERFILLPERCENT", typeof(double), 0, "PREFILLPERCENT", typeof(double), 0)
            {
            }
            public CustomerFormulaViewRow NewCustomerFormulaViewRow() { return NewTypedRow(); }
            public void AddCustomerFormulaViewRow(CustomerFormulaViewRow row) { Rows.Add(row); }
        }

        public partial class CustomerFormulaViewRow : TypedRow
        {
            internal CustomerFormulaViewRow(DataRowBuilder builder) : base(builder)
            {
            }
            public System.Guid FORMULAID { get { return Get<System.Guid>("FORMULAID"); } set { Set("FORMULAID", value); } }
            public System.Guid CUSTOMERID { get { return Get<System.Guid>("CUSTOMERID"); } set { Set("CUSTOMERID", value); } }
            public System.Guid COLORID { get { return Get<System.Guid>("COLORID"); } set { Set("COLORID", value); } }
            public System.Guid UNITID { get { return Get<System.Guid>("UNITID"); } set { Set("UNITID", value); } }
            public short ILLUMINANT { get { return Get<short>("ILLUMINANT"); } set { Set("ILLUMINANT", value); } }
            public string LASTNAME { get { return Get<string>("LASTNAME"); } set { Set("LASTNAME", value); } }
            public bool IsLASTNAMENull() { return IsNull("LASTNAME"); }
            public string FIRSTNAME { get { return Get<string>("FIRSTNAME"); } set { Set("FIRSTNAME", value); } }
            public string COLORDESC { get { return Get<string>("COLORDESC"); } set { Set("COLORDESC", value); } }
            public bool IsCOLORDESCNull() { return IsNull("COLORDESC"); }
            public string COLORNAME { get { return Get<string>("COLORNAME"); } set { Set("COLORNAME", value); } }
            public string COLORNUMBER { get { return Get<string>("COLORNUMBER"); } set { Set("COLORNUMBER", value); } }
            public string COLORSRC { get { return Get<string>("COLORSRC"); } set { Set("COLORSRC", value); } }
            public string SUPPLIER { get { return Get<string>("SUPPLIER"); } set { Set("SUPPLIER", value); } }
            public string BASE { get { return Get<string>("BASE"); } set { Set("BASE", value); } }
            public string ALTBASE { get { return Get<string>("ALTBASE"); } set { Set("ALTBASE", value); } }
            public bool IsALTBASENull() { return IsNull("ALTBASE"); }
            public string PRODLINE { get { return Get<string>("PRODLINE"); } set { Set("PRODLINE", value); } }
            public bool IsPRODLINENull() { return IsNull("PRODLINE"); }
            public string SHEEN { get { return Get<string>("SHEEN"); } set { Set("SHEEN", value); } }
            public bool IsSHEENNull() { return IsNull("SHEEN"); }
            public string USETYPE { get { return Get<string>("USETYPE"); } set { Set("USETYPE", value); } }
            public bool IsUSETYPENull() { return IsNull("USETYPE"); }
            public string CANSIZE { get { return Get<string>("CANSIZE"); } set { Set("CANSIZE", value); } }
            public string DEFAULTCAN { get { return Get<string>("DEFAULTCAN"); } set { Set("DEFAULTCAN", value); } }
            public string MODE { get { return Get<string>("MODE"); } set { Set("MODE", value); } }
            public string FORMULACODE { get { return Get<string>("FORMULACODE"); } set { Set("FORMULACODE", value); } }
            public bool IsFORMULACODENull() { return IsNull("FORMULACODE"); }
            public string BARCODE { get { return Get<string>("BARCODE"); } set { Set("BARCODE", value); } }
            public bool IsBARCODENull() { return IsNull("BARCODE"); }
            public string COLORANTFILE { get { return Get<string>("COLORANTFILE"); } set { Set("COLORANTFILE", value); } }
            public bool IsCOLORANTFILENull() { return IsNull("COLORANTFILE"); }
            public string DATABASEPARTNUMBER { get { return Get<string>("DATABASEPARTNUMBER"); } set { Set("DATABASEPARTNUMBER", value); } }
            public bool IsDATABASEPARTNUMBERNull() { return IsNull("DATABASEPARTNUMBER"); }
            public string DATABASEVERSIONNUMBER { get { return Get<string>("DATABASEVERSIONNUMBER"); } set { Set("DATABASEVERSIONNUMBER", value); } }
            public bool IsDATABASEVERSIONNUMBERNull() { return IsNull("DATABASEVERSIONNUMBER"); }
            public double BASEAMT { get { return Get<double>("BASEAMT"); } set { Set("BASEAMT", value); } }
            public int R { get { return Get<int>("R"); } set { Set("R", value); } }
            public bool IsRNull() { return IsNull("R"); }
            public int G { get { return Get<int>("G"); } set { Set("G", value); } }
            public bool IsGNull() { return IsNull("G"); }
            public int B { get { return Get<int>("B"); } set { Set("B", value); } }
            public bool IsBNull() { return IsNull("B"); }
            public bool AUTOFORMULACODE { get { return Get<bool>("AUTOFORMULACODE"); } set { Set("AUTOFORMULACODE", value); } }
            public int BASE803ID { get { return Get<int>("BASE803ID"); } set { Set("BASE803ID", value); } }
            public bool IsBASE803IDNull() { return IsNull("BASE803ID"); }
            public int CALSETID { get { return Get<int>("CALSETID"); } set { Set("CALSETID", value); } }
            public int WHILECOLORANTID { get { return Get<int>("WHILECOLORANTID"); } set { Set("WHILECOLORANTID", value); } }
            public int TOPOFFCOLORANTID { get { return Get<int>("TOPOFFCOLORANTID"); } set { Set("TOPOFFCOLORANTID", value); } }
            public double OVERFILLPERCENT { get { return Get<double>("OVERFILLPERCENT"); } set { Set("OVERFILLPERCENT", value); } }
            public double PREFILLPERCENT { get { return Get<double>("PREFILLPERCENT"); } set { Set("PREFILLPERCENT", value); } }
        }
    }
}

namespace WombatDao.CustomerFiles.CustomerFilesTableAdapters
{
    /// <summary>
    /// A TableAdapter of the customer database (Settings.ConnectionString unless a connection is set).
    /// </summary>
    public abstract class CustomerFilesTableAdapter<TTable> : SqlTableAdapter<TTable> where TTable : DataTable, new()
    {
        protected CustomerFilesTableAdapter(string tableName, string keyColumns, string selectCommand = null)
            : base(tableName, keyColumns, selectCommand)
        {
        }

        protected override string DefaultConnectionString { get { return Properties.Settings.Default.ConnectionString; } }
    }

    public partial class CUSTOMERTableAdapter : CustomerFilesTableAdapter<CustomerFiles.CUSTOMERDataTable>
    {
        public CUSTOMERTableAdapter() : base("CUSTOMER", "CUSTOMERID")
        {
        }

        public virtual CustomerFiles.CUSTOMERDataTable GetDataByFormulaID(Guid formulaId)
        {
            return GetDataWhere("CUSTOMERID IN (SELECT COLOR.CUSTOMERID FROM COLOR INNER JOIN FORMULA ON FORMULA.COLORID = COLOR.COLORID WHERE FORMULA.FORMULAID = @FORMULAID)", "@FORMULAID", formulaId);
        }
    }

    public partial class COLORTableAdapter : CustomerFilesTableAdapter<CustomerFiles.COLORDataTable>
    {
        public COLORTableAdapter() : base("COLOR", "COLORID")
        {
        }

        public virtual int FillByColorID(CustomerFiles.COLORDataTable dataTable, Guid colorId)
        {
            return FillWhere(dataTable, "COLORID = @COLORID", "@COLORID", colorId);
        }
    }

    public partial class FORMULATableAdapter : CustomerFilesTableAdapter<CustomerFiles.FORMULADataTable>
    {
        public FORMULATableAdapter() : base("FORMULA", "FORMULAID")
        {
        }

        public virtual int FillByDate(CustomerFiles.FORMULADataTable dataTable, DateTime date)
        {
            return FillWhere(dataTable, "DATETIME < @DATETIME", "@DATETIME", date);
        }

        public virtual CustomerFiles.FORMULADataTable GetDataByFormulaCodeLike(string formulaCode)
        {
            return GetDataWhere("FORMULACODE LIKE @FORMULACODE", "@FORMULACODE", formulaCode);
        }

        public virtual CustomerFiles.FORMULADataTable GetDataByFormulaID(Guid formulaId)
        {
            return GetDataWhere("FORMULAID = @FORMULAID", "@FORMULAID", formulaId);
        }
    }

    public partial class FORMULAWithCustomerIDTableAdapter : CustomerFilesTableAdapter<CustomerFiles.FORMULAWithCustomerIDDataTable>
    {
        public FORMULAWithCustomerIDTableAdapter() : base("FORMULA", "FORMULAID", "SELECT FORMULA.FORMULAID, COLOR.CUSTOMERID, FORMULA.COLORID, FORMULA.FORMULACODE, FORMULA.COLORNAME, FORMULA.COLORNUMBER, FORMULA.DATETIME, FORMULA.DATABASEPARTNUMBER, FORMULA.DATABASEVERSIONNUMBER FROM FORMULA INNER JOIN COLOR ON FORMULA.COLORID = COLOR.COLORID")
        {
        }
    }

    public partial class PRODUCTINFOTableAdapter : CustomerFilesTableAdapter<CustomerFiles.PRODUCTINFODataTable>
    {
        public PRODUCTINFOTableAdapter() : base("PRODUCTINFO", "PRODUCTID")
        {
        }
    }

    public partial class CANSIZETableAdapter : CustomerFilesTableAdapter<CustomerFiles.CANSIZEDataTable>
    {
        public CANSIZETableAdapter() : base("CANSIZE", "PRODUCTID,CANSIZE")
        {
        }
    }

    public partial class AVAILABLECANSIZESTableAdapter : CustomerFilesTableAdapter<CustomerFiles.AVAILABLECANSIZESDataTable>
    {
        public AVAILABLECANSIZESTableAdapter() : base("AVAILABLECANSIZES", "PRODUCTID,CANSIZE")
        {
        }

        public virtual CustomerFiles.AVAILABLECANSIZESDataTable GetDataByProductID(Guid productId)
        {
            return GetDataWhere("PRODUCTID = @PRODUCTID", "@PRODUCTID", productId);
        }

        public virtual CustomerFiles.AVAILABLECANSIZESDataTable GetDataByFormulaID(Guid formulaId)
        {
            return GetDataWhere("PRODUCTID IN (SELECT PRODUCTID FROM FORMULA WHERE FORMULAID = @FORMULAID)", "@FORMULAID", formulaId);
        }

        public virtual CustomerFiles.AVAILABLECANSIZESDataTable GetDataByFormulaBaseAmount(float baseAmount, Guid formulaId)
        {
            return GetDataWhere("BASEAMT = @BASEAMT AND PRODUCTID IN (SELECT PRODUCTID FROM FORMULA WHERE FORMULAID = @FORMULAID)", "@BASEAMT", (double)baseAmount, "@FORMULAID", formulaId);
        }
    }

    public partial class CanSizeViewTableAdapter : CustomerFilesTableAdapter<CustomerFiles.CanSizeViewDataTable>
    {
        public CanSizeViewTableAdapter() : base("CANSIZE", "PRODUCTID,CANSIZE", "SELECT FORMULA.FORMULAID, CANSIZE.CANSIZE, CANSIZE.BASEAMT, CANSIZE.CANSIZE AS CanSizeCanSize, CANSIZE.BASEAMT AS CanSizeBaseAmt, CANSIZE.BARCODE FROM FORMULA INNER JOIN CANSIZE ON CANSIZE.PRODUCTID = FORMULA.PRODUCTID")
        {
        }

        public virtual CustomerFiles.CanSizeViewDataTable GetDataByFormulaId(Guid formulaId)
        {
            return GetDataWhere("FORMULA.FORMULAID = @FORMULAID", "@FORMULAID", formulaId);
        }
    }

    public partial class UNITSTableAdapter : CustomerFilesTableAdapter<CustomerFiles.UNITSDataTable>
    {
        public UNITSTableAdapter() : base("UNITS", "UNITID")
        {
        }
    }

    public partial class COLORANTTableAdapter : CustomerFilesTableAdapter<CustomerFiles.COLORANTDataTable>
    {
        public COLORANTTableAdapter() : base("COLORANT", "FORMULAID,PIGMENTID")
        {
        }

        public virtual int DeleteQueryFormulaID(Guid formulaId)
        {
            return ExecuteNonQuery("DELETE FROM COLORANT WHERE FORMULAID = @FORMULAID", "@FORMULAID", formulaId);
        }

        public virtual CustomerFiles.COLORANTDataTable GetDataByFormulaID(Guid formulaId)
        {
            return GetDataWhere("FORMULAID = @FORMULAID", "@FORMULAID", formulaId);
        }
    }

    public partial class ALLCOLORANTSTableAdapter : CustomerFilesTableAdapter<CustomerFiles.ALLCOLORANTSDataTable>
    {
        public ALLCOLORANTSTableAdapter() : base("ALLCOLORANTS", "ColorantID")
        {
        }

        public virtual CustomerFiles.ALLCOLORANTSDataTable GetDataByFormulaID(Guid formulaId)
        {
            return GetDataWhere("EXISTS (SELECT 1 FROM FORMULA WHERE FORMULA.FORMULAID = @FORMULAID AND FORMULA.DATABASEPARTNUMBER = ALLCOLORANTS.DATABASEPARTNUMBER AND FORMULA.DATABASEVERSIONNUMBER = ALLCOLORANTS.DATABASEVERSIONNUMBER)", "@FORMULAID", formulaId);
        }
    }

    public partial class REFLECTANCESTableAdapter : CustomerFilesTableAdapter<CustomerFiles.REFLECTANCESDataTable>
    {
        public REFLECTANCESTableAdapter() : base("REFLECTANCES", "ColorID,Type,Wavelength")
        {
        }

        public virtual int FillByColorID(CustomerFiles.REFLECTANCESDataTable dataTable, Guid colorId)
        {
            return FillWhere(dataTable, "ColorID = @ColorID", "@ColorID", colorId);
        }
    }

    public partial class CustomerFormulaViewTableAdapter : CustomerFilesTableAdapter<CustomerFiles.CustomerFormulaViewDataTable>
    {
        public CustomerFormulaViewTableAdapter() : base("FORMULA", "FORMULAID", "SELECT FORMULA.FORMULAID, COLOR.CUSTOMERID, FORMULA.COLORID, PRODUCTINFO.UNITID, FORMULA.ILLUMINANT, CUSTOMER.LASTNAME, CUSTOMER.FIRSTNAME, FORMULA.COLORDESC, FORMULA.COLORNAME, FORMULA.COLORNUMBER, FORMULA.COLORSRC, PRODUCTINFO.SUPPLIER, PRODUCTINFO.BASE, CANSIZE.ALTBASE, PRODUCTINFO.PRODLINE, PRODUCTINFO.SHEEN, PRODUCTINFO.USETYPE, CANSIZE.CANSIZE, FORMULA.DEFAULTCAN, FORMULA.MODE, FORMULA.FORMULACODE, CANSIZE.BARCODE, FORMULA.COLORANTFILE, FORMULA.DATABASEPARTNUMBER, FORMULA.DATABASEVERSIONNUMBER, FORMULA.BASEAMT, COLOR.R, COLOR.G, COLOR.B, FORMULA.AUTOFORMULACODE, PRODUCTINFO.BASE803ID, PRODUCTINFO.CALSETID, PRODUCTINFO.WHILECOLORANTID, PRODUCTINFO.TOPOFFCOLORANTID, PRODUCTINFO.OVERFILLPERCENT, PRODUCTINFO.PREFILLPERCENT FROM FORMULA INNER JOIN COLOR ON FORMULA.COLORID = COLOR.COLORID INNER JOIN PRODUCTINFO ON FORMULA.PRODUCTID = PRODUCTINFO.PRODUCTID LEFT OUTER JOIN CUSTOMER ON COLOR.CUSTOMERID = CUSTOMER.CUSTOMERID LEFT OUTER JOIN CANSIZE ON CANSIZE.PRODUCTID = FORMULA.PRODUCTID AND CANSIZE.CANSIZE = FORMULA.DEFAULTCAN")
        {
        }

        public virtual int FillByCustomerId(CustomerFiles.CustomerFormulaViewDataTable dataTable, Guid customerId)
        {
            return FillWhere(dataTable, "COLOR.CUSTOMERID = @CUSTOMERID", "@CUSTOMERID", customerId);
        }

        public virtual int FillByFormulaId(CustomerFiles.CustomerFormulaViewDataTable dataTable, Guid formulaId)
        {
            return FillWhere(dataTable, "FORMULA.FORMULAID = @FORMULAID", "@FORMULAID", formulaId);
        }
    }

}
