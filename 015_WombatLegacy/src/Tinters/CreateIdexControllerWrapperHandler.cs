namespace WombatLegacy.Tinters
{
    /// <summary>
    /// Delegate method to return an IIdexControllerWrapper
    /// </summary>
    /// <returns>An <see cref="IIdexControllerWrapper"/> instance</returns>
    public delegate IIdexControllerWrapper CreateIdexControllerWrapperHandler();
}
