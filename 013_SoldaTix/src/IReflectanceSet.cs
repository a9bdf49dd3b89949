namespace SoldaTix
{
    using ColorLibWrapper.ColorSpace;

    /// <summary>
    /// Reflectances of one colour for each measuring geometry.
    /// </summary>
    public interface IReflectanceSet
    {
        EGeometry NativeGeometry { get; }
        double[] GetReflectances(EGeometry reflectanceType);
        double[] GetReflectances16(EGeometry reflectanceType);
        double[] GetNativeReflectances();
        bool IsGeometrySupported(EGeometry reflectanceType);
    }
}
