/*
 * Holds up to four Option choices in fixed slots that are filled from the front. Constructors take
 * one to four options, directly or as a list, and leave the later slots null. GetOption reads a
 * slot by zero-based index. Equality and hashing compare the options by value in slot order, while
 * ContainsOption compares references.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SoldaTix.ProductOptions
{
    public class CategorySelections
    {
        #region Constructors

        public CategorySelections(Option selection1, Option selection2, Option selection3, Option selection4)
        {
            CategorySelection1 = selection1;
            CategorySelection2 = selection2;
            CategorySelection3 = selection3;
            CategorySelection4 = selection4;
        }
        
        public CategorySelections(Option selection1, Option selection2, Option selection3):this(selection1, selection2, selection3, null)
        {}

        public CategorySelections(Option selection1, Option selection2):this(selection1, selection2, null, null)
        {}

        public CategorySelections(Option selection1):this(selection1, null, null, null)
        {}
        
        /// <summary>
        /// Only counts 1 to 4 are accepted: an empty list also reaches the default branch and
        /// throws, and a null list throws when Count is read.
        /// </summary>
        public CategorySelections(List<Option> options)
        {
            switch (options.Count)
            {
                case 1:
                    {
                        this.CategorySelection1 = options[0];
                        break;
                    }
                case 2:
                    {
                        this.CategorySelection1 = options[0];
                        this.CategorySelection2 = options[1];
                        break;
                    }
                case 3:
                    {
                        this.CategorySelection1 = options[0];
                        this.CategorySelection2 = options[1];
                        this.CategorySelection3 = options[2];
                        break;
                    }
                case 4:
                    {
                        this.CategorySelection1 = options[0];
                        this.CategorySelection2 = options[1];
                        this.CategorySelection3 = options[2];
                        this.CategorySelection4 = options[3];
                        break;
                    }
                default:
                    {
                        throw new ApplicationException("Cannot create a CategorySelection object with more than 4 selections");
                    }
            }
        }

        #endregion

        #region public interfaces

        public Option GetOption(int index)
        {
            // Zero-based: 0 returns CategorySelection1 and 3 returns CategorySelection4; any other
            // index throws.
            switch (index)
            {
                case 0:
                {
                    return this.CategorySelection1;
                }

                case 1:
                {
                    return this.CategorySelection2;
                }

                case 2:
                {
                    return this.CategorySelection3;
                }

                case 3:
                {
                    return this.CategorySelection4;
                }

                default:
                    {
                        throw new ApplicationException("Option index of " + index + " is not supported.");
                    }
                    
            }
        }

        public bool ContainsOption(Option option)
        {
            // Option defines no == operator, so this compares references, and an equal but
            // separate Option is not found. Passing null returns true when any slot is empty.
            return (option == this.CategorySelection1 || option == this.CategorySelection2 || option == this.CategorySelection3 || option == this.CategorySelection4);
        }

        public bool Equals(CategorySelections other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // The static object.Equals handles null slots and otherwise calls Option.Equals, so
            // options match by Name and ShortName.
            return Equals(other.CategorySelection1, this.CategorySelection1) && 
                Equals(other.CategorySelection2, this.CategorySelection2) && 
                Equals(other.CategorySelection3, this.CategorySelection3) && 
                Equals(other.CategorySelection4, this.CategorySelection4);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type check, so subclass instances are never equal.
            if (obj.GetType() != typeof(CategorySelections)) return false;
            return Equals((CategorySelections)obj);
        }

        public override int GetHashCode()
        {
            // Combines the four slot hashes in order by multiplying by 397 and xoring, counting
            // null as 0, so the same options in different slots usually hash differently.
            return (((((this.CategorySelection1 != null ? this.CategorySelection1.GetHashCode() : 0) * 397) ^ (this.CategorySelection2 != null ? this.CategorySelection2.GetHashCode() : 0)) * 397) ^ (this.CategorySelection3 != null ? this.CategorySelection3.GetHashCode() : 0)) * 397 ^ (this.CategorySelection4 != null ? this.CategorySelection4.GetHashCode() : 0);
        }
        
        #endregion 
        
        

        #region public properties

        public Option CategorySelection1 { get; private set; }
        public Option CategorySelection2 { get; private set; }
        public Option CategorySelection3 { get; private set; }
        public Option CategorySelection4 { get; private set; }

        #endregion

    }
}
