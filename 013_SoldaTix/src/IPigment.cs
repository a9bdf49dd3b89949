namespace SoldaTix
{
    /// <summary>
    /// A pigment of a recipe by name; the customer files copy a formula with a list of them,
    /// which are pigment quantities.
    /// </summary>
    public interface IPigment
    {
        string PigmentName { get; }
    }
}
