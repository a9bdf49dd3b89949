namespace SoldaTix
{
    /// <summary>
    /// A pigment of a recipe (only WombatDao's customer files use it); the items handed in are
    /// pigment quantities.
    /// </summary>
    public interface IPigment
    {
        string PigmentName { get; }
    }
}
