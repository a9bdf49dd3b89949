namespace PriviDor.Dao
{
    /// <summary>
    /// Basic data about a formula in a Formula Book
    /// </summary>
    internal class FormulaBookFormulaData
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="productLine"></param>
        /// <param name="quantity"></param>
        /// <param name="miscFlags"></param>
        internal FormulaBookFormulaData(string productLine, short quantity, short miscFlags)
        {
            // No argument is checked, so productLine may be null. The setters are private, so
            // these values are fixed once the constructor returns.
            ProductLine = productLine;
            Quantity = quantity;
            MiscFlags = miscFlags;
        }

        /// <summary>
        /// Product Line
        /// </summary>
        internal string ProductLine { get; private set; }
        /// <summary>
        /// Can size
        /// </summary>
        internal short Quantity { get; private set; }
        /// <summary>
        /// Misc flags
        /// </summary>
        internal short MiscFlags { get; private set; }
    }
}
