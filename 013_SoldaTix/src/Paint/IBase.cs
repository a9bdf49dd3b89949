namespace SoldaTix.Paint
{
    public interface IBase
    {
        string Name { get; }
        string DisplayName { get; }
        int BaseNumber { get; }
    }

    /// <summary>
    /// Unit of the resin (base) data in a colorant file. Metric is another spelling of Liter, Oz
    /// of FlOz.
    /// </summary>
    public enum EResinUnit
    {
        FlOz = 0,
        Oz = FlOz,
        Liter = 1,
        Metric = Liter,
    }
}
