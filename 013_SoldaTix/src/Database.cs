/*
 * Describes one installed color database by name, folder path, part number, version and type, plus
 * optional lists of linked database part numbers and linked Capsure fandeck IDs. The part number's
 * prefix decides geometry: "CFH" gives ESphere, "CFL" gives EQ1 and anything else E045, and these
 * checks accept only paint databases and paint lines. The colorant set name is read on each access
 * from FormulaDisplay.xml in the database folder through the file access returned by GetFileUtils.
 * Equality and hashing use name, path, part, version and type only.
 */
namespace SoldaTix
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using ColorLibWrapper.ColorSpace;
    using Utility;

    public class Database : IDatabase
    {
        #region Fields

        public delegate IFileUtils GetFileUtilsDelegate();
        /// <summary>
        /// Replacing this public static delegate changes the file access for every Database
        /// instance at once, e.g. to return a stub.
        /// </summary>
        public static GetFileUtilsDelegate GetFileUtils = () => new FileUtils();

        /// <summary>
        /// Part-number codes passed to IsDatabaseTypeOfPart; DatabaseFactory uses Type803 to choose
        /// Database803.
        /// </summary>
        public const string Type803 = "803";
        public const string TypeFandeck = "706";
        public const string TypeFormulaBook = "705";
        public const string TypePaintDb = "703";
        public const string TypePaintLine = "903";

        #endregion

        public string Name { get; private set; }
        public string Path { get; private set; }
        public string Part { get; private set; }
        public string Version { get; private set; }

        public List<string> LinkedDatabasePartNumbers { get; private set; }
        public IEnumerable<Guid> LinkedCapsureFandecks { get; private set; }
        public EGeometry Geometry
        {
            get
            {
                // Defaults to E045 and checks the sphere prefixes through the properties below, so
                // reading Geometry throws ArgumentException for any type other than
                // ColorMatchingDB or PaintLine.
                EGeometry g = EGeometry.E045;
                if (IsAlraLioSphereDatabase)
                {
                    g = EGeometry.ESphere;
                }
                else if (IsColorgenSphereDatabase)
                {
                     g = EGeometry.EQ1;
                }
                return g;
            }
        }

        public virtual EDatabaseType Type { get; private set; }

        /// <summary>
        /// Stores both lists as given; a null LinkedDatabasePartNumbers passed here makes
        /// HasLinkedDatabases throw NullReferenceException.
        /// </summary>
        public Database(string name, string path, string part, string version, EDatabaseType type, List<string> linkedDatabasePartNumbers, IEnumerable<Guid> capsureLinks)
        {
            Name = name;
            Path = path;
            Part = part;
            Version = version;
            Type = type;
            LinkedDatabasePartNumbers = linkedDatabasePartNumbers;
            LinkedCapsureFandecks = capsureLinks;
        }

        public Database(string name, string path, string part, string version, EDatabaseType type)
        {
            Name = name;
            Path = path;
            Part = part;
            Version = version;
            Type = type;
            LinkedDatabasePartNumbers = new List<string>();
            LinkedCapsureFandecks = new List<Guid>();
        }

        /// <summary>
        /// Leaves Type at the enum's default value; Database803 uses this constructor and supplies
        /// Type by overriding it.
        /// </summary>
        public Database(string name, string path, string part, string version)
        {
            Name = name;
            Path = path;
            Part = part;
            Version = version;
            LinkedDatabasePartNumbers = new List<string>();
            LinkedCapsureFandecks = new List<Guid>();
        }


        public bool IsDatabaseTypeOfPart(string part)
        {
            // Builds "cf", "cfl" and "cfh" plus the code and asks StringUtils.AnyFound about each
            // against Part, e.g. code "803" tests "cf803", "cfl803" and "cfh803".
            return StringUtils.AnyFound(Part, "cf" + part)
                   || StringUtils.AnyFound(Part, "cfl" + part)
                   || StringUtils.AnyFound(Part, "cfh" + part);
        }

        public bool IsAlraLio045Database
        {
            // True when neither sphere prefix matches, so it inherits their ArgumentException for
            // non-paint types.
            get { return !IsAlraLioSphereDatabase && !IsColorgenSphereDatabase;  }
        }

        public bool IsAlraLioSphereDatabase
        {
            get
            {
                if (this.Type != EDatabaseType.ColorMatchingDB && this.Type != EDatabaseType.PaintLine)
                {
                    throw new ArgumentException("Only paint databases and paint lines can be checked for Sphere/045");
                }

                return StringUtils.StartsWithIgnoreCase(this.Part, "CFH");
            }
        }

        public bool IsColorgenSphereDatabase
        {
            get
            {
                if (this.Type != EDatabaseType.ColorMatchingDB && this.Type != EDatabaseType.PaintLine)
                {
                    throw new ArgumentException("Only paint databases can be checked for Sphere/045");
                }

                return StringUtils.StartsWithIgnoreCase(this.Part, "CFL");
            }
        }

        public bool HasLinkedDatabases
        {
            get { return LinkedDatabasePartNumbers.Count > 0; }
        }

        private System.Xml.Linq.XDocument GetFormulaDisplayDoc()
        {
            IFileUtils fUtils = GetFileUtils();

            string formulaDisplayFile = fUtils.PathCombine(Path, "FormulaDisplay.xml");

            if (!fUtils.FileExist(formulaDisplayFile))
            {
                return null;
            }

            // Parse throws on malformed XML; only a missing file yields null.
            return System.Xml.Linq.XDocument.Parse(fUtils.ReadAllText(formulaDisplayFile));
        }

        public string ColorantSetName
        {
            get
            {
                // The file is read again on every access; nothing is cached.
                var xDoc = GetFormulaDisplayDoc();
                if (xDoc == null || xDoc.Root == null)
                {
                    return "";
                }

                var xe = xDoc.Root.Element("ColorantSetName");

               
                if (xe == null)
                {
                    return "";
                }

                return xe.Value.Trim();
            }
        }
        protected Database() {}

        public override string ToString()
        {
            return String.Format("Name: {0}, Path: {1}, Part: {2}, Version: {3}, Type: {4}", Name, Path, Part, Version, Type);
        }

        public bool Equals(IDatabase other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            // The linked part numbers and Capsure fandecks are not compared, matching GetHashCode,
            // which hashes these same five values.
            return Equals(other.Name, Name) && Equals(other.Path, Path) && Equals(other.Part, Part) &&
                   Equals(other.Version, Version) && Equals(other.Type, Type);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check means a Database never equals a Database803 through this
            // override, even with the same five values.
            if (obj.GetType() != typeof(Database)) return false;
            return Equals((IDatabase) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = (Path != null ? Path.GetHashCode() : 0);
                result = (result*397) ^ (Name != null ? Name.GetHashCode() : 0);
                result = (result*397) ^ (Part != null ? Part.GetHashCode() : 0);
                result = (result*397) ^ (Version != null ? Version.GetHashCode() : 0);
                result = (result*397) ^ Type.GetHashCode();
                return result;
            }
        }
    }
}
