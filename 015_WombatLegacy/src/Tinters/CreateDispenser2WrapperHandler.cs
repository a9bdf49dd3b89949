namespace WombatLegacy.Tinters
{
    /// <summary>
    /// Delegate method to return an IDispenser2Wrapper
    /// </summary>
    /// <returns>An <see cref="IDispenser2Wrapper"/> instance</returns>
    public delegate IDispenser2Wrapper CreateDispenser2WrapperHandler();
}
