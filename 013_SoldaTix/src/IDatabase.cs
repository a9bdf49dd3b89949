namespace SoldaTix
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A database folder of any kind (formula book, paint database, paint line, fandeck), told
    /// apart by its part number and type. Used as a dictionary key, so implementations define
    /// value equality.
    /// </summary>
    public interface IDatabase : IEquatable<IDatabase>
    {
        string Name { get; }
        string Path { get; }
        string Part { get; }
        string Version { get; }
        EDatabaseType Type { get; }
        List<string> LinkedDatabasePartNumbers { get; }
        IEnumerable<Guid> LinkedCapsureFandecks { get; }
        bool HasLinkedDatabases { get; }
        string ColorantSetName { get; }
        bool IsAlraLio045Database { get; }
        bool IsAlraLioSphereDatabase { get; }
        bool IsColorgenSphereDatabase { get; }
        bool IsDatabaseTypeOfPart(string part);
    }

    /// <summary>
    /// An 803 colour-matching database, whose header values come from options.xml.
    /// </summary>
    public interface IDatabase803 : IDatabase
    {
        string VelocisName { get; }
        double ShotSize { get; }
        string SortCriteria { get; }
    }
}
