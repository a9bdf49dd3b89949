/*
 * Holds one formula-code search hit: the customer and formula it belongs to, the matched code and
 * a DateTime, all set once by the constructor.
 */
using System;

namespace WombatDao.CustomerFiles
{
    /// <summary>
    /// A saved formula found by its formula code.
    /// </summary>
    public class FormulaCodeSearchResult
    {
        /// <summary>
        /// The setters are private, so a result cannot change after this constructor assigns its
        /// four values.
        /// </summary>
        public FormulaCodeSearchResult(Guid customerId, Guid formulaId, string formulaCode, DateTime dateTime)
        {
            CustomerId = customerId;
            FormulaId = formulaId;
            FormulaCode = formulaCode;
            DateTime = dateTime;
        }

        public Guid CustomerId { get; private set; }

        public Guid FormulaId { get; private set; }

        public string FormulaCode { get; private set; }

        public DateTime DateTime { get; private set; }
    }
}
