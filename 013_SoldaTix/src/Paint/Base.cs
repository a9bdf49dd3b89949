/*
 * Models a paint base as a set of three values: name, display name and number. Only Base's own
 * code can set them. Instances are built from explicit values or copied from any IBase, while
 * subclasses can start from the protected empty constructor. GetAllDistinctOrderedBases reduces a
 * sequence to one base per display name, sorted for presentation. The equality members compare all
 * three values, so bases can serve as dictionary or set keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SoldaTix.Paint
{
    public class Base : IBase
    {
        public string Name { get;private set; }
        public string DisplayName { get; private set; }
        public int BaseNumber { get; private set; }

        public Base(string name, string displayName, int number)
        {
            Name = name;
            DisplayName = displayName;
            BaseNumber = number;
        }

        /// <summary>
        /// Only orders the returned results, does NOT order the input list.
        /// </summary>
        /// <returns>Copy of the list ordered by DisplayName and containing only distinct Display Names</returns>
        public static IEnumerable<IBase> GetAllDistinctOrderedBases(IEnumerable<IBase> bases)
        {
            // Grouping keeps input order, so the first base seen for each display name is the one
            // kept. The kept bases are then sorted by display name and copied into a list, so
            // later changes to the input don't affect the result. For inputs A ("Deep"), B
            // ("Accent"), C ("Deep"), the result is B then A, and C is dropped even if its Name
            // differs.
            return (from x in bases group x by x.DisplayName into y select y.First()).OrderBy(x => x.DisplayName).ToList();
        }

        /// <summary>
        /// This constructor is protected and for use in inheritance, if you want to construct a Base, use
        /// the public constructor that takes the parameters.
        /// </summary>
        protected Base()
        {
        }

        /// <summary>
        /// Copies the three values from any IBase, which turns a subclass instance or another IBase
        /// implementation into a plain Base. A null argument throws NullReferenceException on the
        /// first read.
        /// </summary>
        public Base(IBase baseSelection)
        {
            Name = baseSelection.Name;
            BaseNumber = baseSelection.BaseNumber;
            DisplayName = baseSelection.DisplayName;
        }

        #region equality members

        public bool Equals(Base other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Two distinct instances match only when all three values match. Comparing strings
            // through static Equals treats two null names as equal.
            return Equals(other.Name, Name) && Equals(other.DisplayName, DisplayName) && other.BaseNumber == BaseNumber;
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
            // Because of the exact-type test, a Base never equals an instance of a derived type
            // through this overload, even when the three shared values match.
            if (obj.GetType() != typeof(Base))
            {
                return false;
            }
            return Equals((Base)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiplications by 397 wrap on overflow instead of throwing in a
            // checked build. Null strings contribute 0, which keeps the hash consistent with
            // Equals treating nulls as equal.
            unchecked
            {
                int result = (Name != null ? Name.GetHashCode() : 0);
                result = (result * 397) ^ (DisplayName != null ? DisplayName.GetHashCode() : 0);
                result = (result * 397) ^ BaseNumber;
                return result;
            }
        }


        public static bool operator ==(Base left, Base right)
        {
            // The static object.Equals returns true for two nulls and false for one null before
            // calling the virtual Equals on left, so a derived left operand uses its own override.
            return Equals(left, right);
        }

        public static bool operator !=(Base left, Base right)
        {
            return !Equals(left, right);
        }

        #endregion equality members

        public override string ToString()
        {
            return String.Format("Name: {0}, DisplayName: {1}, BaseNumber: {2}", Name, DisplayName, BaseNumber);
        }
    }
}
