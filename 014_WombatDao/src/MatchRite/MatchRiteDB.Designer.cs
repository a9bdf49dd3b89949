// Typed DataSet MatchRiteDB and its TableAdapters, written in place of the DataSet designer's generated code (no .xsd was in the tree): the tables, columns and queries that WombatDao and CustomerFiles use.
using System;
using System.Data;

namespace WombatDao.MatchRite
{
    public partial class MatchRiteDB : DataSet
    {
        public MatchRiteDB()
        {
            DataSetName = "MatchRiteDB";
            Tables.Add(COLORANTCOSTS = new COLORANTCOSTSDataTable());
            Tables.Add(COLORANTSETSETTINGS = new COLORANTSETSETTINGSDataTable());
            Tables.Add(PRICEBANDS = new PRICEBANDSDataTable());
            Tables.Add(COLORHARMONYSETTINGS = new COLORHARMONYSETTINGSDataTable());
        }

        public COLORANTCOSTSDataTable COLORANTCOSTS { get; private set; }
        public COLORANTSETSETTINGSDataTable COLORANTSETSETTINGS { get; private set; }
        public PRICEBANDSDataTable PRICEBANDS { get; private set; }
        public COLORHARMONYSETTINGSDataTable COLORHARMONYSETTINGS { get; private set; }

        public partial class COLORANTCOSTSDataTable : TypedTable<COLORANTCOSTSRow>
        {
            public COLORANTCOSTSDataTable() : base("COLORANTCOSTS", "ColorantID", typeof(string), 50, "ColorantSetName", typeof(string), 100, "DatabasePartNumber", typeof(string), 50, "DatabaseVersionNumber", typeof(string), 50, "ColorantCost", typeof(double), 0, "IsAvailableForFormulation", typeof(string), 1)
            {
            }
            public COLORANTCOSTSRow NewCOLORANTCOSTSRow() { return NewTypedRow(); }
            public void AddCOLORANTCOSTSRow(COLORANTCOSTSRow row) { Rows.Add(row); }
        }

        public partial class COLORANTCOSTSRow : TypedRow
        {
            internal COLORANTCOSTSRow(DataRowBuilder builder) : base(builder)
            {
            }
            public string ColorantID { get { return Get<string>("ColorantID"); } set { Set("ColorantID", value); } }
            public string ColorantSetName { get { return Get<string>("ColorantSetName"); } set { Set("ColorantSetName", value); } }
            public string DatabasePartNumber { get { return Get<string>("DatabasePartNumber"); } set { Set("DatabasePartNumber", value); } }
            public string DatabaseVersionNumber { get { return Get<string>("DatabaseVersionNumber"); } set { Set("DatabaseVersionNumber", value); } }
            public double ColorantCost { get { return Get<double>("ColorantCost"); } set { Set("ColorantCost", value); } }
            public string IsAvailableForFormulation { get { return Get<string>("IsAvailableForFormulation"); } set { Set("IsAvailableForFormulation", value); } }
        }

        public partial class COLORANTSETSETTINGSDataTable : TypedTable<COLORANTSETSETTINGSRow>
        {
            public COLORANTSETSETTINGSDataTable() : base("COLORANTSETSETTINGS", "ColorantSetName", typeof(string), 100, "CanVolumeUnit", typeof(string), 50, "CurrencyCode", typeof(string), 10)
            {
            }
            public COLORANTSETSETTINGSRow NewCOLORANTSETSETTINGSRow() { return NewTypedRow(); }
            public void AddCOLORANTSETSETTINGSRow(COLORANTSETSETTINGSRow row) { Rows.Add(row); }
        }

        public partial class COLORANTSETSETTINGSRow : TypedRow
        {
            internal COLORANTSETSETTINGSRow(DataRowBuilder builder) : base(builder)
            {
            }
            public string ColorantSetName { get { return Get<string>("ColorantSetName"); } set { Set("ColorantSetName", value); } }
            public string CanVolumeUnit { get { return Get<string>("CanVolumeUnit"); } set { Set("CanVolumeUnit", value); } }
            public string CurrencyCode { get { return Get<string>("CurrencyCode"); } set { Set("CurrencyCode", value); } }
        }

        public partial class PRICEBANDSDataTable : TypedTable<PRICEBANDSRow>
        {
            public PRICEBANDSDataTable() : base("PRICEBANDS", "BandNum", typeof(int), 0, "BandId", typeof(string), 50, "MaximumPrice", typeof(double), 0)
            {
            }
            public PRICEBANDSRow NewPRICEBANDSRow() { return NewTypedRow(); }
            public void AddPRICEBANDSRow(PRICEBANDSRow row) { Rows.Add(row); }
        }

        public partial class PRICEBANDSRow : TypedRow
        {
            internal PRICEBANDSRow(DataRowBuilder builder) : base(builder)
            {
            }
            public int BandNum { get { return Get<int>("BandNum"); } set { Set("BandNum", value); } }
            public string BandId { get { return Get<string>("BandId"); } set { Set("BandId", value); } }
            public double MaximumPrice { get { return Get<double>("MaximumPrice"); } set { Set("MaximumPrice", value); } }
        }

        public partial class COLORHARMONYSETTINGSDataTable : TypedTable<COLORHARMONYSETTINGSRow>
        {
            public COLORHARMONYSETTINGSDataTable() : base("COLORHARMONYSETTINGS", "ColorHarmonyName", typeof(string), 100, "IsEnabled", typeof(string), 1)
            {
            }
            public COLORHARMONYSETTINGSRow NewCOLORHARMONYSETTINGSRow() { return NewTypedRow(); }
            public void AddCOLORHARMONYSETTINGSRow(COLORHARMONYSETTINGSRow row) { Rows.Add(row); }
        }

        public partial class COLORHARMONYSETTINGSRow : TypedRow
        {
            internal COLORHARMONYSETTINGSRow(DataRowBuilder builder) : base(builder)
            {
            }
            public string ColorHarmonyName { get { return Get<string>("ColorHarmonyName"); } set { Set("ColorHarmonyName", value); } }
            public string IsEnabled { get { return Get<string>("IsEnabled"); } set { Set("IsEnabled", value); } }
        }
    }
}

namespace WombatDao.MatchRite
{
    /// <summary>
    /// A TableAdapter of the MatchRite database (Settings.MatchRiteConnectionString1 unless a
    /// connection is set), for the MatchRiteDB and FormulaBookDataSet tables.
    /// </summary>
    public abstract class MatchRiteTableAdapter<TTable> : SqlTableAdapter<TTable> where TTable : DataTable, new()
    {
        protected MatchRiteTableAdapter(string tableName, string keyColumns, string selectCommand = null)
            : base(tableName, keyColumns, selectCommand)
        {
        }

        protected override string DefaultConnectionString { get { return Properties.Settings.Default.MatchRiteConnectionString1; } }
    }
}

namespace WombatDao.MatchRite.MatchRiteDBTableAdapters
{
    public partial class COLORANTCOSTSTableAdapter : MatchRiteTableAdapter<MatchRiteDB.COLORANTCOSTSDataTable>
    {
        public COLORANTCOSTSTableAdapter() : base("COLORANTCOSTS", "ColorantID,ColorantSetName,DatabasePartNumber,DatabaseVersionNumber")
        {
        }

        public virtual MatchRiteDB.COLORANTCOSTSDataTable GetDataByColorantSetName(string colorantSetName)
        {
            return GetDataWhere("ColorantSetName = @ColorantSetName", "@ColorantSetName", colorantSetName);
        }

        public virtual MatchRiteDB.COLORANTCOSTSDataTable GetDataByPartNumber(string databasePartNumber, string databaseVersionNumber)
        {
            return GetDataWhere("DatabasePartNumber = @DatabasePartNumber AND DatabaseVersionNumber = @DatabaseVersionNumber", "@DatabasePartNumber", databasePartNumber, "@DatabaseVersionNumber", databaseVersionNumber);
        }

        public virtual int UpdateQuery(double colorantCost, string isAvailableForFormulation, string colorantId, string colorantSetName, string databasePartNumber)
        {
            return ExecuteNonQuery("UPDATE COLORANTCOSTS SET ColorantCost = @ColorantCost, IsAvailableForFormulation = @IsAvailableForFormulation WHERE ColorantID = @ColorantID AND ColorantSetName = @ColorantSetName AND DatabasePartNumber = @DatabasePartNumber",
                "@ColorantCost", colorantCost, "@IsAvailableForFormulation", isAvailableForFormulation, "@ColorantID", colorantId, "@ColorantSetName", colorantSetName, "@DatabasePartNumber", databasePartNumber);
        }

        public virtual int DeleteQuery(string colorantId, string colorantSetName, string databasePartNumber, string databaseVersionNumber)
        {
            return ExecuteNonQuery("DELETE FROM COLORANTCOSTS WHERE ColorantID = @ColorantID AND ColorantSetName = @ColorantSetName AND DatabasePartNumber = @DatabasePartNumber AND DatabaseVersionNumber = @DatabaseVersionNumber",
                "@ColorantID", colorantId, "@ColorantSetName", colorantSetName, "@DatabasePartNumber", databasePartNumber, "@DatabaseVersionNumber", databaseVersionNumber);
        }

        /// <summary>
        /// Names the set of the colorant's copy that has no set name yet.
        /// </summary>
        public virtual int UpdateColorantSetNameQuery(string colorantSetName, string colorantId, string databasePartNumber, string databaseVersionNumber)
        {
            return ExecuteNonQuery("UPDATE COLORANTCOSTS SET ColorantSetName = @ColorantSetName WHERE ColorantID = @ColorantID AND DatabasePartNumber = @DatabasePartNumber AND DatabaseVersionNumber = @DatabaseVersionNumber AND ColorantSetName = ''",
                "@ColorantSetName", colorantSetName, "@ColorantID", colorantId, "@DatabasePartNumber", databasePartNumber, "@DatabaseVersionNumber", databaseVersionNumber);
        }
    }

    public partial class COLORANTSETSETTINGSTableAdapter : MatchRiteTableAdapter<MatchRiteDB.COLORANTSETSETTINGSDataTable>
    {
        public COLORANTSETSETTINGSTableAdapter() : base("COLORANTSETSETTINGS", "ColorantSetName")
        {
        }

        public virtual MatchRiteDB.COLORANTSETSETTINGSDataTable GetDataByColorantSetName(string colorantSetName)
        {
            return GetDataWhere("ColorantSetName = @ColorantSetName", "@ColorantSetName", colorantSetName);
        }

        public virtual int UpdateQuery(string canVolumeUnit, string currencyCode, string colorantSetName)
        {
            return ExecuteNonQuery("UPDATE COLORANTSETSETTINGS SET CanVolumeUnit = @CanVolumeUnit, CurrencyCode = @CurrencyCode WHERE ColorantSetName = @ColorantSetName",
                "@CanVolumeUnit", canVolumeUnit, "@CurrencyCode", currencyCode, "@ColorantSetName", colorantSetName);
        }

        public virtual int InsertQuery(string colorantSetName, string canVolumeUnit, string currencyCode)
        {
            return ExecuteNonQuery("INSERT INTO COLORANTSETSETTINGS (ColorantSetName, CanVolumeUnit, CurrencyCode) VALUES (@ColorantSetName, @CanVolumeUnit, @CurrencyCode)",
                "@ColorantSetName", colorantSetName, "@CanVolumeUnit", canVolumeUnit, "@CurrencyCode", currencyCode);
        }
    }

    public partial class PRICEBANDSTableAdapter : MatchRiteTableAdapter<MatchRiteDB.PRICEBANDSDataTable>
    {
        public PRICEBANDSTableAdapter() : base("PRICEBANDS", "BandNum")
        {
        }

        public virtual int UpdateQuery(string bandId, double maximumPrice, int bandNum)
        {
            return ExecuteNonQuery("UPDATE PRICEBANDS SET BandId = @BandId, MaximumPrice = @MaximumPrice WHERE BandNum = @BandNum", "@BandId", bandId, "@MaximumPrice", maximumPrice, "@BandNum", bandNum);
        }
    }

    public partial class COLORHARMONYSETTINGSTableAdapter : MatchRiteTableAdapter<MatchRiteDB.COLORHARMONYSETTINGSDataTable>
    {
        public COLORHARMONYSETTINGSTableAdapter() : base("COLORHARMONYSETTINGS", "ColorHarmonyName")
        {
        }

        public virtual MatchRiteDB.COLORHARMONYSETTINGSDataTable GetDisabledHarmonies()
        {
            return GetDataWhere("IsEnabled = 'N'");
        }

        public virtual int UpdateQuery(string isEnabled, string colorHarmonyName)
        {
            return ExecuteNonQuery("UPDATE COLORHARMONYSETTINGS SET IsEnabled = @IsEnabled WHERE ColorHarmonyName = @ColorHarmonyName", "@IsEnabled", isEnabled, "@ColorHarmonyName", colorHarmonyName);
        }
    }

}
