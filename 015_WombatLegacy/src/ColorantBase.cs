/*
 * Pairs a colorant file name with a base name as a read-only value. Equality and hashing use both
 * strings, so equal pairs match in lists and hash-based collections. ToString prints both values.
 */
namespace WombatLegacy
{
    /// <summary>
    /// class for storing basing information for a colorant system.
    /// </summary>
    internal class ColorantBase
    {
        internal string ColorantFile { get; private set; }

        internal string BaseName { get; private set; }

        internal ColorantBase(string colorantFile, string baseName)
        {
            ColorantFile = colorantFile;
            BaseName = baseName;
        }

        public bool Equals(ColorantBase other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other.ColorantFile, ColorantFile) && Equals(other.BaseName, BaseName);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact runtime type, so derived instances never compare equal.
            if (obj.GetType() != typeof (ColorantBase)) return false;
            return Equals((ColorantBase) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null part hashes as 0. The first hash is multiplied by 397 and XORed with the
                // second, with unchecked allowing wraparound.
                return ((ColorantFile != null ? ColorantFile.GetHashCode() : 0)*397) ^ (BaseName != null ? BaseName.GetHashCode() : 0);
            }
        }

        public override string ToString()
        {
            return string.Format("ColorantFile: {0}, BaseName: {1}", ColorantFile, BaseName);
        }
    }
}
