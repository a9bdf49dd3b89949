// Typed DataSet FormulaBookDataSet and its TableAdapters, written in place of the DataSet designer's generated code (no .xsd was in the tree): the tables, columns and queries that WombatDao and CustomerFiles use.
using System;
using System.Data;

namespace WombatDao.MatchRite
{
    public partial class FormulaBookDataSet : DataSet
    {
        public FormulaBookDataSet()
        {
            DataSetName = "FormulaBookDataSet";
            Tables.Add(FORMULABOOK = new FORMULABOOKDataTable());
        }

        public FORMULABOOKDataTable FORMULABOOK { get; private set; }

        public partial class FORMULABOOKDataTable : TypedTable<FORMULABOOKRow>
        {
            public FORMULABOOKDataTable() : base("FORMULABOOK", "FormulaBookId", typeof(System.Guid), 0, "FormulaBookName", typeof(string), 100, "FormulaBookPart", typeof(string), 50, "FormulaBookVersion", typeof(string), 50)
            {
            }
            public FORMULABOOKRow NewFORMULABOOKRow() { return NewTypedRow(); }
            public void AddFORMULABOOKRow(FORMULABOOKRow row) { Rows.Add(row); }
        }

        public partial class FORMULABOOKRow : TypedRow
        {
            internal FORMULABOOKRow(DataRowBuilder builder) : base(builder)
            {
            }
            public System.Guid FormulaBookId { get { return Get<System.Guid>("FormulaBookId"); } set { Set("FormulaBookId", value); } }
            public string FormulaBookName { get { return Get<string>("FormulaBookName"); } set { Set("FormulaBookName", value); } }
            public string FormulaBookPart { get { return Get<string>("FormulaBookPart"); } set { Set("FormulaBookPart", value); } }
            public string FormulaBookVersion { get { return Get<string>("FormulaBookVersion"); } set { Set("FormulaBookVersion", value); } }
        }
    }
}

namespace WombatDao.MatchRite.FormulaBookDataSetTableAdapters
{
    public partial class FORMULABOOKTableAdapter : MatchRiteTableAdapter<FormulaBookDataSet.FORMULABOOKDataTable>
    {
        public FORMULABOOKTableAdapter() : base("FORMULABOOK", "FormulaBookId")
        {
        }
    }

}
