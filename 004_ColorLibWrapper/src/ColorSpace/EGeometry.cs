namespace ColorLibWrapper.ColorSpace
{
    /// <summary>
    /// Explicit values are fixed so that stored or exchanged numbers keep their meaning.
    /// </summary>
    public enum EGeometry
    {
        All = 0,
        Zero45 = 1,
        AlralioSphere = 2,
        ColorgenSphere = 3,
        DataColor = 4,
        AlralioSphereExcluded = 5,
        ColorgenSphereExcluded = 6,
    };
}
