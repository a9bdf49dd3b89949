namespace SoldaTix
{
    using System.Drawing;

    /// <summary>
    /// A named, numbered colour with its display colour and reflectances.
    /// </summary>
    public interface IColorItem
    {
        string Name { get; }
        string Number { get; }
        Color Color { get; }
        IReflectanceSet Reflectances { get; }
    }

    public interface IColorant
    {
        string ID { get; }
        string ARGB { get; }
        Color Color { get; }
    }
}
