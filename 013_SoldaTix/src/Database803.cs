/*
 * Represents a paint database whose part number marks it as type 803, always reporting
 * ColorMatchingDB as its type. VelocisName, ShotSize and SortCriteria are loaded lazily: the first
 * read of any of them while its field is unset parses options.xml in the database folder and fills
 * all three at once. That file is read directly through File and XDocument.Load, not through
 * Database.GetFileUtils.
 */
namespace SoldaTix
{
    using System;
    using System.IO;
    using System.Xml.Linq;
    using Utility;

    public class Database803 : Database, IDatabase803
    {
        private string _velocisName;
        private string _sortCriteria;
        /// <summary>
        /// -1 marks the value as not loaded yet; ShotSize reloads the header while the value equals
        /// -1, including when options.xml itself gives -1.
        /// </summary>
        private double _shotSize = -1;

        public Database803(string name, string path, string part, string version) : base(name, path, part, version){}

        public override EDatabaseType Type { get { return EDatabaseType.ColorMatchingDB; } }
        public string VelocisName
        {
            get
            {
                if (_velocisName == null)
                {
                    LoadDatabaseHeaderInfo();
                }
                return _velocisName;
            }
        }
        /// <summary>
        /// load items that are not normaly part of the database initlization
        /// </summary>
        private void LoadDatabaseHeaderInfo()
        {
            // Throws NullReferenceException when Path is null and FileNotFoundException when
            // options.xml is missing; these surface from whichever property triggered the load.
            if (Path == null) throw new NullReferenceException("Path can't be null");
            string xmlFile = System.IO.Path.Combine(Path,"options.xml");
            if (!File.Exists(xmlFile))
            {
                throw new FileNotFoundException("options.xml was not found for this database");
            }

            XDocument xDoc = XDocument.Load(xmlFile);
            XElement paintDatabaseEl = Utility.Extensions.Root(xDoc).Element("PaintDatabase");
            if (paintDatabaseEl == null) throw new NullReferenceException("PaintDatabase root element was not found. Is this a valid 803 database?");
            // All three fields are overwritten on every load, so a property that triggers the load
            // also refreshes the other two.
            _velocisName = paintDatabaseEl.GetChildValue("VelocisName");
            _shotSize = paintDatabaseEl.ChildDoubleEnglish("ShotSize");
            _sortCriteria = paintDatabaseEl.GetChildValue("SortCriteria");
        }

        public double ShotSize
        {
            get
            {
                if (_shotSize == -1)
                {
                    LoadDatabaseHeaderInfo();
                }
                return _shotSize;
            }
        }

        public string SortCriteria
        {
            get
            {
                if (_sortCriteria == null)
                {
                    LoadDatabaseHeaderInfo();
                }
                return _sortCriteria;
            }
        }


        public bool Equals(Database803 other)
        {
            if (other == null) return false;

            if (ReferenceEquals(this, other)) return true;

            // Reading VelocisName, ShotSize and SortCriteria here can load options.xml, so
            // comparing, hashing or printing an unloaded instance touches the disk and can throw
            // the loader's exceptions.
            return base.Equals(other) && Equals(other.VelocisName, VelocisName) && other.ShotSize.Equals(ShotSize) && Equals(other.SortCriteria, SortCriteria);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Uses "as", so any Database803, including derived types, reaches the typed
            // comparison; other objects become null and compare unequal.
            return Equals(obj as Database803);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // ReSharper disable NonReadonlyFieldInGetHashCode
                int result = base.GetHashCode();
                result = (result*397)^(VelocisName != null ? VelocisName.GetHashCode() : 0);
                result = (result*397)^ShotSize.GetHashCode();
                result = (result*397)^(SortCriteria != null ? SortCriteria.GetHashCode() : 0);
                return result;
                // ReSharper restore NonReadonlyFieldInGetHashCode

            }
        }

        public override string ToString()
        {
            return string.Format("{0}, VelocisName: {1}, ShotSize: {2}, SortCriteria: {3}", base.ToString(), VelocisName, ShotSize, SortCriteria);
        }
    }
}
