namespace ColorLibWrapper.ColorSpace
{
    /// <summary>
    /// Explicit values are fixed so that stored or exchanged numbers keep their meaning.
    /// One value per physical geometry; the other parts spell the same geometry in several ways,
    /// and each spelling is an alias with the same value.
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
        UserDefinedAccessory = 7,

        // Unknown / all geometries
        GeoUnknown = All,

        // 0/45 (or 45/0) ring
        Geo0Degrees45DegreesRing = Zero45,
        GEOMETRY_045 = Zero45,
        GEOMETRY_0_45 = Zero45,
        E045 = Zero45,
        Geometry045as0 = Zero45,
        Geometry450as0 = Zero45,
        D45__0 = Zero45,
        EgD65Ag8M = Zero45,
        Diffuse = Zero45,
        e0_45 = Zero45,
        e45_0 = Zero45,
        _45x = Zero45,
        GeometryDegD = Zero45,

        // d/8 sphere, specular included
        Geo8DegreesSphereRingIncluded = AlralioSphere,
        GEOMETRY_SPHERE = AlralioSphere,
        GEOMETRY_ALRALIO_INCLUDED = AlralioSphere,
        ESphere = AlralioSphere,
        Sphere8degreeIncluded = AlralioSphere,
        Sphere_D8_I = AlralioSphere,
        Specular_included_CFS58 = AlralioSphere,
        EgD65Ag8Sciei = AlralioSphere,
        Geometry8DeHdSCI = AlralioSphere,
        d8 = AlralioSphere,

        // the second sphere kind, specular included
        Geo8DegreesDRISphereIncluded = ColorgenSphere,
        GEOMETRY_D_8 = ColorgenSphere,
        GEOMETRY_COLORGEN = ColorgenSphere,
        EQ1 = ColorgenSphere,
        Sphere8degreeIncludedColorgen = ColorgenSphere,
        Colorgen_D8_I = ColorgenSphere,
        Specular_included = ColorgenSphere,
        Geometry8DeHdSCIc = ColorgenSphere,

        D0 = DataColor,

        // d/8 sphere, specular excluded
        Geo8DegreesSphereRingExcluded = AlralioSphereExcluded,
        Geometry450as0Colorgen = AlralioSphereExcluded,
        Sphere_D8_E = AlralioSphereExcluded,
        Specular_excluded_CFS58 = AlralioSphereExcluded,
        EgD65Ag8R = AlralioSphereExcluded,
        Geometry8DeHd = AlralioSphereExcluded,
        d8_spin = AlralioSphereExcluded,

        // the second sphere kind, specular excluded
        Geo8DegreesDRISphereExcluded = ColorgenSphereExcluded,
        Sphere8degreeSpecularIncludedColorgen = ColorgenSphereExcluded,
        Colorgen_D8_E = ColorgenSphereExcluded,
        Specular_excluded_PORTABLE = ColorgenSphereExcluded,
        Geometry8DeHdSCEc = ColorgenSphereExcluded,

        GeoUserDefinedAccessory = UserDefinedAccessory,
    };
}
