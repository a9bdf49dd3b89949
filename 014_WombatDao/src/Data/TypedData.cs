/*
 * Base classes that take the place of designer-generated typed DataSet code. TypedTable builds its
 * columns from a flat argument list and creates rows of the derived row type, and TypedRow reads
 * and writes cells with DBNull mapping. SqlTableAdapter moves rows between a table and SQL Server:
 * it takes its column list from a fresh instance of the table type and fills tables through a Run
 * helper that opens the connection only for the call. It writes pending changes back one statement
 * per row and accepts each row after it is written.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace WombatDao
{
    /// <summary>
    /// Base of the typed tables of CustomerFiles, MatchRiteDB and FormulaBookDataSet (written in
    /// place of the DataSet designer's generated code): columns given as name/type/max-length
    /// triples, enumerable with LINQ.
    /// </summary>
    public abstract class TypedTable<TRow> : TypedTableBase<TRow> where TRow : DataRow
    {
        /// <summary>
        /// columns is read in steps of three (name, Type, max length); for example ("CODE",
        /// typeof(string), 20, "ID", typeof(Guid), 0) gives CODE capped at 20 characters and ID
        /// with no cap, since only lengths above zero are set. The array length must be a multiple
        /// of three.
        /// </summary>
        protected TypedTable(string tableName, params object[] columns)
        {
            TableName = tableName;
            for (int i = 0; i < columns.Length; i += 3)
            {
                var column = new DataColumn((string)columns[i], (Type)columns[i + 1]);
                if ((int)columns[i + 2] > 0)
                {
                    column.MaxLength = (int)columns[i + 2];
                }
                Columns.Add(column);
            }
        }

        public TRow this[int index]
        {
            get { return (TRow)Rows[index]; }
        }

        public int Count
        {
            get { return Rows.Count; }
        }

        /// <summary>
        /// NewRow goes through NewRowFromBuilder, so the cast to TRow holds; the row stays detached
        /// until it is added to Rows.
        /// </summary>
        protected TRow NewTypedRow()
        {
            return (TRow)NewRow();
        }

        protected override Type GetRowType()
        {
            return typeof(TRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            // The row type's constructor taking a DataRowBuilder is found by reflection even when
            // it is non-public, so derived rows can keep it protected as TypedRow does.
            return (TRow)Activator.CreateInstance(typeof(TRow), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { builder }, null);
        }

        protected override DataTable CreateInstance()
        {
            // DataTable calls this when cloning or copying; creating GetType() yields the concrete
            // derived table, which needs a public parameterless constructor that rebuilds its
            // columns.
            return (DataTable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>
    /// Base of the typed rows: a null column reads as null for strings and throws
    /// StrongTypingException for value types.
    /// </summary>
    public abstract class TypedRow : DataRow
    {
        protected TypedRow(DataRowBuilder builder) : base(builder)
        {
        }

        protected T Get<T>(string column)
        {
            object value = this[column];
            if (value == DBNull.Value)
            {
                // A NULL string cell reads as null, while a NULL value-type cell throws; for
                // example, Get<Guid>("ID") on DBNull raises StrongTypingException naming the
                // column and the table.
                if (typeof(T) == typeof(string))
                {
                    return default(T);
                }
                throw new StrongTypingException(string.Format("The value for column '{0}' in table '{1}' is DBNull.", column, Table.TableName), null);
            }
            // Unboxing needs the exact stored type, so Get<long> on an int column throws
            // InvalidCastException.
            return (T)value;
        }

        protected void Set(string column, object value)
        {
            // null is stored as DBNull.Value, the value DataRow uses for an empty cell.
            this[column] = value ?? DBNull.Value;
        }
    }

    /// <summary>
    /// Base of the TableAdapters (written in place of the designer's generated adapters): a
    /// lazily created connection, Fill/GetData through SELECTs on the table or view, and Update
    /// writing added, changed and deleted rows as INSERT, UPDATE and DELETE by key.
    /// </summary>
    public abstract class SqlTableAdapter<TTable> : Component where TTable : DataTable, new()
    {
        private SqlConnection _connection;
        private readonly string _tableName;
        private readonly string[] _keyColumns;
        private readonly string _selectCommand;
        private readonly string[] _tableColumns;

        /// <param name="tableName">database table written by Update</param>
        /// <param name="keyColumns">comma separated key columns of the table</param>
        /// <param name="selectCommand">the SELECT (without WHERE) that fills the table; by default all columns of the table</param>
        protected SqlTableAdapter(string tableName, string keyColumns, string selectCommand = null)
        {
            _tableName = tableName;
            // Key names are split on commas with empty entries dropped, so "FORMULAID,PRODUCTID"
            // gives two keys; they must be written without spaces, because the names are also used
            // to look up row columns.
            _keyColumns = keyColumns.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // A throwaway TTable supplies the column names, which serve both for the default
            // SELECT and for choosing the columns Update writes.
            _tableColumns = new TTable().Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
            // For example, columns ID and NAME on table UNITS give "SELECT ID, NAME FROM UNITS".
            _selectCommand = selectCommand ?? "SELECT " + string.Join(", ", _tableColumns) + " FROM " + tableName;
            ClearBeforeFill = true;
        }

        protected abstract string DefaultConnectionString { get; }

        public SqlConnection Connection
        {
            // The connection is created on first use from the derived class's connection string; a
            // connection set by the caller is used as it is and disposed with the adapter.
            get { return _connection ?? (_connection = new SqlConnection(DefaultConnectionString)); }
            set { _connection = value; }
        }

        public bool ClearBeforeFill { get; set; }

        public virtual int Fill(TTable dataTable)
        {
            return FillWhere(dataTable, null);
        }

        public virtual TTable GetData()
        {
            var table = new TTable();
            FillWhere(table, null);
            return table;
        }

        /// <summary>
        /// Fills with the rows of the select that match the condition; args are parameter name
        /// and value pairs.
        /// </summary>
        protected int FillWhere(TTable dataTable, string condition, params object[] args)
        {
            if (ClearBeforeFill)
            {
                dataTable.Clear();
            }
            // The condition is appended verbatim after WHERE, and the values it names come in as
            // parameters from args.
            string sql = condition == null ? _selectCommand : _selectCommand + " WHERE " + condition;
            int count = 0;
            Run(sql, args, command =>
            {
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        DataRow row = dataTable.NewRow();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            // Reader columns are matched by name: a result column the table lacks
                            // is ignored, and a NULL leaves the new row's default.
                            DataColumn column = dataTable.Columns[reader.GetName(i)];
                            if (column != null && !reader.IsDBNull(i))
                            {
                                object value = reader.GetValue(i);
                                // A Guid column also accepts a value of another type by parsing
                                // its string form, such as a Guid held as text.
                                row[column] = column.DataType == typeof(Guid) && !(value is Guid) ? new Guid(value.ToString()) : value;
                            }
                        }
                        dataTable.Rows.Add(row);
                        // Accepting marks the loaded row Unchanged, so a later Update does not
                        // write it back as an insert.
                        row.AcceptChanges();
                        count++;
                    }
                }
                // count is captured by the lambda, and the method returns that captured total.
                return count;
            });
            return count;
        }

        protected TTable GetDataWhere(string condition, params object[] args)
        {
            var table = new TTable();
            FillWhere(table, condition, args);
            return table;
        }

        protected int ExecuteNonQuery(string sql, params object[] args)
        {
            return Run(sql, args, command => command.ExecuteNonQuery());
        }

        public virtual int Update(DataSet dataSet)
        {
            return Update(dataSet.Tables[_tableName]);
        }

        public virtual int Update(DataTable dataTable)
        {
            return Update(dataTable.Rows.Cast<DataRow>().ToArray());
        }

        public virtual int Update(DataRow dataRow)
        {
            return Update(new[] { dataRow });
        }

        /// <summary>
        /// Each row is written with the columns it shares with the table, then accepted.
        /// </summary>
        public virtual int Update(DataRow[] dataRows)
        {
            int count = 0;
            // Only added, modified or deleted rows are written; the list fixes which rows those
            // are before any of them is accepted.
            foreach (DataRow row in dataRows.Where(r => r.RowState == DataRowState.Added || r.RowState == DataRowState.Modified || r.RowState == DataRowState.Deleted).ToList())
            {
                var args = new List<object>();
                string sql;
                if (row.RowState == DataRowState.Deleted)
                {
                    // A deleted row's current values cannot be read, so KeyCondition takes the key
                    // from the Original version.
                    sql = "DELETE FROM " + _tableName + KeyCondition(row, args);
                }
                else
                {
                    // Only columns present both in the adapter's table type and in the row's table
                    // are written, in the table type's order; args pairs each @vN name with its
                    // value.
                    string[] columns = _tableColumns.Where(c => row.Table.Columns.Contains(c)).ToArray();
                    for (int i = 0; i < columns.Length; i++)
                    {
                        args.Add("@v" + i);
                        args.Add(row[columns[i]]);
                    }
                    // For example, columns ID and NAME give "INSERT INTO T (ID, NAME) VALUES (@v0,
                    // @v1)" or "UPDATE T SET ID = @v0, NAME = @v1 WHERE key = @k0", and the key
                    // matches on its original value so a changed key still finds its row.
                    sql = row.RowState == DataRowState.Added
                        ? "INSERT INTO " + _tableName + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", columns.Select((c, i) => "@v" + i)) + ")"
                        : "UPDATE " + _tableName + " SET " + string.Join(", ", columns.Select((c, i) => c + " = @v" + i)) + KeyCondition(row, args);
                }
                // count sums the rows the server reports as affected; a key matching no row adds 0
                // and the row is still accepted.
                count += ExecuteNonQuery(sql, args.ToArray());
                row.AcceptChanges();
            }
            return count;
        }

        private string KeyCondition(DataRow row, List<object> args)
        {
            var parts = new List<string>();
            for (int i = 0; i < _keyColumns.Length; i++)
            {
                parts.Add(_keyColumns[i] + " = @k" + i);
                args.Add("@k" + i);
                // The @kN names cannot clash with the @vN names of the value list.
                args.Add(row[_keyColumns[i], DataRowVersion.Original]);
            }
            return " WHERE " + string.Join(" AND ", parts);
        }

        /// <summary>
        /// args holds flat name/value pairs read two at a time, and a null value is sent as DBNull.
        /// </summary>
        private T Run<T>(string sql, object[] args, Func<SqlCommand, T> action)
        {
            SqlConnection connection = Connection;
            // The connection is opened for this call only when it was closed, and the finally
            // block closes it again even when the action throws; a connection that was already
            // open stays open.
            bool wasClosed = connection.State == ConnectionState.Closed;
            if (wasClosed)
            {
                connection.Open();
            }
            try
            {
                using (var command = new SqlCommand(sql, connection))
                {
                    for (int i = 0; i < args.Length; i += 2)
                    {
                        command.Parameters.AddWithValue((string)args[i], args[i + 1] ?? DBNull.Value);
                    }
                    return action(command);
                }
            }
            finally
            {
                if (wasClosed)
                {
                    connection.Close();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only a connection that was created or set is disposed, and the Component base
            // handles the rest.
            if (disposing && _connection != null)
            {
                _connection.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
