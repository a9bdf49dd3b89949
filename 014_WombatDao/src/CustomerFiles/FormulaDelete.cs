/*
 * Removes a saved formula and the rows that depend on it over a connection the caller supplies,
 * opening it when needed and, on Dispose, closing it only if it was closed at construction.
 * DeleteFormula first reads the formula's colour and product keys and then the product's unit. It
 * deletes child rows before their parents, and finally removes the unit and the colour once a
 * count shows nothing left refers to them.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace WombatDao.CustomerFiles
{
    /// <summary>
    /// Deletes one saved formula with its colorants, can sizes and product info; the colour, its
    /// reflectances and units go too when no other formula uses them.
    /// </summary>
    internal class FormulaDelete : IDisposable
    {
        private readonly SqlConnection _connection;
        private readonly Guid _formulaId;
        private readonly bool _wasClosed;

        public FormulaDelete(SqlConnection connection, Guid formulaId)
        {
            _connection = connection;
            _formulaId = formulaId;
            // The state is recorded here so Dispose closes only a connection that was closed when
            // handed in; a connection the caller opened stays open.
            _wasClosed = connection.State == ConnectionState.Closed;
        }

        public void DeleteFormula()
        {
            if (_connection.State == ConnectionState.Closed)
            {
                _connection.Open();
            }
            Guid colorId = Guid.Empty;
            Guid productId = Guid.Empty;
            using (var command = new SqlCommand("SELECT COLORID, PRODUCTID FROM FORMULA WHERE FORMULAID = @FORMULAID", _connection))
            {
                command.Parameters.AddWithValue("@FORMULAID", _formulaId);
                using (var reader = command.ExecuteReader())
                {
                    // With no formula row for this id the method returns before any table is
                    // touched.
                    if (!reader.Read())
                    {
                        return;
                    }
                    // A NULL key is read as Guid.Empty instead of letting GetGuid throw.
                    colorId = reader.IsDBNull(0) ? Guid.Empty : reader.GetGuid(0);
                    productId = reader.IsDBNull(1) ? Guid.Empty : reader.GetGuid(1);
                }
            }
            Guid unitId = Guid.Empty;
            using (var command = new SqlCommand("SELECT UNITID FROM PRODUCTINFO WHERE PRODUCTID = @PRODUCTID", _connection))
            {
                command.Parameters.AddWithValue("@PRODUCTID", productId);
                object value = command.ExecuteScalar();
                // ExecuteScalar gives null when no row matches and DBNull for a NULL column; the
                // type test skips both and leaves unitId unchanged.
                if (value is Guid)
                {
                    unitId = (Guid)value;
                }
            }
            // Colorants go before their formula, and can sizes before the product info they belong
            // to, so child rows are removed ahead of the rows they reference.
            Execute("DELETE FROM COLORANT WHERE FORMULAID = @id", _formulaId);
            Execute("DELETE FROM FORMULA WHERE FORMULAID = @id", _formulaId);
            Execute("DELETE FROM AVAILABLECANSIZES WHERE PRODUCTID = @id", productId);
            Execute("DELETE FROM CANSIZE WHERE PRODUCTID = @id", productId);
            Execute("DELETE FROM PRODUCTINFO WHERE PRODUCTID = @id", productId);
            // The count runs after this product's PRODUCTINFO row is gone, so zero means no
            // remaining product uses the unit.
            if (Count("SELECT COUNT(*) FROM PRODUCTINFO WHERE UNITID = @id", unitId) == 0)
            {
                Execute("DELETE FROM UNITS WHERE UNITID = @id", unitId);
            }
            // The colour gets the same check once the formula is gone; its reflectances are
            // deleted before the colour row itself.
            if (Count("SELECT COUNT(*) FROM FORMULA WHERE COLORID = @id", colorId) == 0)
            {
                Execute("DELETE FROM REFLECTANCES WHERE ColorID = @id", colorId);
                Execute("DELETE FROM COLOR WHERE COLORID = @id", colorId);
            }
        }

        private void Execute(string sql, Guid id)
        {
            using (var command = new SqlCommand(sql, _connection))
            {
                command.Parameters.AddWithValue("@id", id);
                command.ExecuteNonQuery();
            }
        }

        private int Count(string sql, Guid id)
        {
            using (var command = new SqlCommand(sql, _connection))
            {
                command.Parameters.AddWithValue("@id", id);
                // Convert.ToInt32 turns the boxed COUNT(*) result into an int.
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        public void Dispose()
        {
            if (_wasClosed)
            {
                _connection.Close();
            }
        }
    }
}
