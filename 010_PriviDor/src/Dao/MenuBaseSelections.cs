/*
 * Describes a menu choice of up to three option strings plus a Base, with value equality over all
 * four. Shorter constructors chain to the full one and fill the missing options with null.
 * NumberMenuOptions reports how many options are set, and equality and hashing both use the same
 * four fields, so equal instances hash alike.
 */
using SoldaTix.Paint;

namespace PriviDor.Dao
{
    public class MenuBaseSelections
    {
        //--------------------------------------------------
        #region ..... Properties ..... 

        public string Option1 { get; private set; }
        public string Option2 { get; private set; }
        public string Option3 { get; private set; }
        public Base OptionBase { get; private set; }

        #endregion


        //--------------------------------------------------
        #region ..... Constructors ..... 

        public MenuBaseSelections(string option1, string option2, string option3, Base optionBase)
        {
            Option1         = option1;
            Option2         = option2;
            Option3         = option3;
            OptionBase  = optionBase;
        }

        /// <summary>
        /// Passing null for the third option makes NumberMenuOptions report 2 once Option1 and
        /// Option2 are non-null.
        /// </summary>
        public MenuBaseSelections(string option1, string option2, Base optionBase) : this(option1, option2, null, optionBase) {}

        public MenuBaseSelections(string option1, Base optionBase) : this(option1, null, null, optionBase) {}

        #endregion


        //--------------------------------------------------
        #region ..... Properties ..... 

        public int NumberMenuOptions
        {
            get
            {
                // Counts only leading non-null options and stops at the first null: Option1 "A",
                // Option2 null and Option3 "C" gives 1, not 2.
                if (Option1 == null)
                {
                    return 0;
                }
                if (Option2 == null)
                {
                    return 1;
                }
                return (Option3 == null ? 2 : 3);
            }
        }

        #endregion


        //--------------------------------------------------
        #region ..... Equality ..... 

        public bool Equals(MenuBaseSelections other)
        {
            if (ReferenceEquals(null, other))                       return false;
            if (ReferenceEquals(this, other))                       return true;
            // The static object.Equals treats two null options as equal. OptionBase is compared
            // through Base's own Equals.
            return Equals(other.Option1, Option1) && Equals(other.Option2, Option2) && Equals(other.Option3, Option3) && Equals(other.OptionBase, OptionBase);
        }

        public override string ToString()
        {
            return string.Format("Option1: {0}, Option2: {1}, Option3: {2}, Base:  {3}", Option1, Option2, Option3, OptionBase);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))                         return false;
            if (ReferenceEquals(this, obj))                         return true;
            // The type must match exactly, so an instance of a derived type is never equal to this
            // one.
            if (obj.GetType() != typeof(MenuBaseSelections))        return false;
            return Equals((MenuBaseSelections)obj);
        }

        public override int GetHashCode()
        {
            // Unchecked lets the multiply-by-397 and XOR steps wrap on overflow instead of
            // throwing. A null field adds 0, which matches Equals treating two nulls as equal.
            unchecked
            {
                int result =         (Option1   != null ? Option1.GetHashCode() : 0);
                    result = (result*397) ^ (Option2  != null ? Option2.GetHashCode() : 0);
                    result = (result*397) ^ (Option3  != null ? Option3.GetHashCode() : 0);
                    result = (result*397) ^ (OptionBase != null ? OptionBase.GetHashCode() : 0);
                return result;
            }
        }

        #endregion
    }
}
