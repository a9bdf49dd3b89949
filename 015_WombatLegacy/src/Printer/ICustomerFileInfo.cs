namespace WombatLegacy.Printer
{
    using System;

    /// <summary>
    /// Customer File Info
    /// </summary>
    public interface ICustomerFileInfo
    {
        /// <summary>
        /// Gets the name of the customer.
        /// </summary>
        /// <param name="customerFileCustomerID">The customer file customer id.</param>
        /// <returns>The name of the customer.</returns>
        string GetCustomerName(Guid customerFileCustomerID);

        /// <summary>
        /// Gets the job description.
        /// </summary>
        /// <param name="customerFileFormulaID">The customer file formula id.</param>
        /// <returns>The job description</returns>
        string GetJobDescription(Guid customerFileFormulaID);

        /// <summary>
        /// Gets the color description.
        /// </summary>
        /// <param name="customerFileFormulaID">The customer file formula id.</param>
        /// <returns>The color description</returns>
        string GetColorDescription(Guid customerFileFormulaID);

        /// <summary>
        /// Gets the formula notes.
        /// </summary>
        /// <param name="customerFileFormulaID">The customer file formula id.</param>
        /// <returns>The formula notes</returns>
        string GetFormulaNotes(Guid customerFileFormulaID);

        /// <summary>
        /// Gets the formula code.
        /// </summary>
        /// <param name="customerFileFormulaID">The customer file formula ID.</param>
        /// <returns>The formula code</returns>
        string GetFormulaCode(Guid customerFileFormulaID);
    }
}
