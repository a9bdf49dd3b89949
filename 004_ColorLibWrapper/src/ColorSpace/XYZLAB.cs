/*
 * Pairs an XYZ value with a Lab value and gives the pair value equality. Two instances are equal
 * when both parts are equal by the parts' own Equals, and the hash code mixes both parts' hashes.
 * The parts can be set only by the constructors.
 */
namespace ColorLibWrapper.ColorSpace
{
    public class XYZLAB
    {
        /// <summary>
        /// Multiplier applied to the XYZ hash before it is XORed with the Lab hash, so the two
        /// parts are not combined symmetrically.
        /// </summary>
        private const int XMask = 397;

        public XYZ XYZ { get; private set; }
        public Lab LAB { get; private set; }

        public XYZLAB(XYZ xyz, Lab lab)
        {
            XYZ = xyz;
            LAB = lab;
        }

        public XYZLAB(double x, double y, double z, double l, double a, double b)
        {
            XYZ = new XYZ(x, y, z);
            LAB = new Lab(l, a, b);
        }

        /// <summary>
        /// Both parts are created with all six components zero.
        /// </summary>
        public XYZLAB() : this(0, 0, 0, 0, 0, 0)
        {
        }

        public override string ToString()
        {
            return string.Format("XYZ: {0}, LAB: {1}", XYZ, LAB);
        }

        #region Equality Stuff

        public bool Equals(XYZLAB other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // The static object.Equals returns true for two nulls and false when only one side is
            // null; otherwise it calls the parts' Equals.
            return Equals(other.XYZ, XYZ) && Equals(other.LAB, LAB);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Exact type comparison, so an instance of a subclass never equals an XYZLAB through
            // this override.
            if (obj.GetType() != typeof (XYZLAB))
            {
                return false;
            }
            return Equals((XYZLAB) obj);
        }

        public override int GetHashCode()
        {
            // A null part contributes 0 to the hash, matching the null handling in Equals.
            return (((XYZ != null) ? XYZ.GetHashCode() : 0)*XMask) ^ ((LAB != null) ? LAB.GetHashCode() : 0);
        }

        #endregion
    }
}
