namespace PriviDor.Dao
{
    /// <summary>
    /// Class that allows us to pass around one object that represents a set of
    /// menu selections.  Menu selections is known as MenuBase in ODBC
    /// </summary>
    public class FormulaBookMenuSelections
    {
        /// <summary>
        /// Option 1
        /// </summary>
        public string Option1 { get; private set; }
        /// <summary>
        /// Option 2
        /// </summary>
        public string Option2 { get; private set; }
        /// <summary>
        /// Option 3
        /// </summary>
        public string Option3 { get; private set; }

        /// <summary>
        /// Constructor that takes exactly three strings
        /// </summary>
        /// <param name="option1"></param>
        /// <param name="option2"></param>
        /// <param name="option3"></param>
        public FormulaBookMenuSelections(string option1, string option2, string option3)
        {
            // No argument is checked. A null option counts as absent, and the shorter constructors
            // pass null for the missing options.
            Option1 = option1;
            Option2 = option2;
            Option3 = option3;
        }

        /// <summary>
        /// Constructor that takes only two strings
        /// </summary>
        /// <param name="option1"></param>
        /// <param name="option2"></param>
        public FormulaBookMenuSelections(string option1, string option2)
            : this(option1, option2, null)
        {

        }

        /// <summary>
        /// Constructor that takes only one string.
        /// </summary>
        /// <param name="option1"></param>
        public FormulaBookMenuSelections(string option1)
            : this(option1, null, null)
        {

        }

        /// <summary>
        /// Number of specified options.  Will always be 0, 1, 2, or 3.
        /// </summary>
        public int NumberMenuOptions
        {
            get
            {
                // Counting stops at the first null and does not skip gaps, so ("A", null, "C")
                // reports 1 even though Option3 is set.
                if (Option1 == null)
                {
                    return 0;
                }
                if (Option2 == null)
                {
                    return 1;
                }
                if (Option3 == null)
                {
                    return 2;
                }

                return 3;
            }
        }

        /// <summary>
        /// Compares the passed in object to this object.
        /// </summary>
        /// <param name="other"></param>
        /// <returns>true if equal</returns>
        public bool Equals(FormulaBookMenuSelections other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // The static object.Equals treats two nulls as equal and compares strings by value,
            // case-sensitively.
            return Equals(other.Option1, Option1) && Equals(other.Option2, Option2) && Equals(other.Option3, Option3);
        }

        /// <summary>
        /// Returns a string representation of the object
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("Option1: {0}, Option2: {1}, Option3: {2}", Option1, Option2, Option3);
        }

        /// <summary>
        /// Compares the passed in <see cref="object"/> to this object
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>true if equal</returns>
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
            // This is an exact type match, so a derived-class instance never equals a base
            // instance, even with the same options.
            if (obj.GetType() != typeof(FormulaBookMenuSelections))
            {
                return false;
            }
            return Equals((FormulaBookMenuSelections)obj);
        }

        /// <summary>
        /// Generates a int that serves as a hash value for this object
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // unchecked lets the multiplications wrap on overflow instead of throwing when
            // overflow checking is enabled for the build.
            unchecked
            {
                // A null option hashes as 0, which agrees with Equals treating two nulls as equal.
                // With only Option1 set, the result is its hash times 397 twice, that is times
                // 157609, wrapped.
                int result = Option1 != null ? Option1.GetHashCode() : 0;
                result = (result * 397) ^ (Option2 != null ? Option2.GetHashCode() : 0);
                result = (result * 397) ^ (Option3 != null ? Option3.GetHashCode() : 0);
                return result;
            }
        }
    }
}
