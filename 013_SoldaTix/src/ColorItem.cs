/*
 * Holds one color entry of a color collection: its name and number, display color, LCh value,
 * optional bar code and reflectance set, and the collection it came from with that collection's
 * part number and database type. Four constructors fill progressively more of these. Name, Number,
 * the collection fields, Reflectances and the database type are fixed after construction, while
 * Color, LCh and BarCode stay settable. Equality and hashing cover all nine properties, so two
 * separately built items with the same data compare equal.
 */
namespace SoldaTix
{
    using System;
    using System.Drawing;
    using ColorLibWrapper.ColorSpace;

    public class ColorItem : IColorItem
    {
        public string Name { get; private set; }
        public string Number { get; private set; }
        public Color Color { get; set; }
        public LCh LCh { get; set; }
        public string ColorCollection { get; private set; }
        public string ColorCollectionPartNumber { get; private set; }
        public IReflectanceSet Reflectances { get; private set; }
        public EDatabaseType ColorCollectionDatabaseType { get; private set; }
        public string BarCode { get; set; }


        /// <summary>
        /// Leaves Color at its default value and LCh and Reflectances null, and sets BarCode to an
        /// empty string rather than null.
        /// </summary>
        public ColorItem(string name, string number, 
                         string colorCollectionName, 
                         string colorCollectionPartNumber, 
                         EDatabaseType colorCollectionDatabaseType)
        {
            Name = name;
            Number = number;
            ColorCollection = colorCollectionName;
            ColorCollectionPartNumber = colorCollectionPartNumber;
            ColorCollectionDatabaseType = colorCollectionDatabaseType;
            BarCode = "";
        }

        /// <summary>
        /// Like the first constructor but with color and LCh; Reflectances stays null and BarCode
        /// is empty.
        /// </summary>
        public ColorItem(string name, string number, 
                         Color color, LCh lch, 
                         string colorCollection, 
                         string colorCollectionPartNumber, 
                         EDatabaseType colorCollectionDatabaseType)
        {
            Name = name;
            Number = number;
            Color = color;
            LCh = lch;
            ColorCollection = colorCollection;
            ColorCollectionPartNumber = colorCollectionPartNumber;
            ColorCollectionDatabaseType = colorCollectionDatabaseType;
            BarCode = "";            
        }

        /// <summary>
        /// Takes the bar code as given, so a null passed here stays null.
        /// </summary>
        public ColorItem(string name, string number, 
                         Color color, LCh lch, 
                         string colorCollection, string colorCollectionPartNumber, 
                         string barCode, 
                         EDatabaseType colorCollectionDatabaseType)
        {
            Name = name;
            Number = number;
            Color = color;
            LCh = lch;
            ColorCollection = colorCollection;
            ColorCollectionPartNumber = colorCollectionPartNumber;
            ColorCollectionDatabaseType = colorCollectionDatabaseType;
            BarCode = barCode;
        }

        /// <summary>
        /// The only constructor that sets Reflectances.
        /// </summary>
        public ColorItem(string name, string number, 
                         Color color, LCh lch, 
                         string colorCollection, 
                         string colorCollectionPartNumber, 
                         string barCode, 
                         EDatabaseType colorCollectionDatabaseType,
                         IReflectanceSet reflectanceSet)
        {
            Name = name;
            Number = number;
            Color = color;
            LCh = lch;
            ColorCollection = colorCollection;
            ColorCollectionPartNumber = colorCollectionPartNumber;
            ColorCollectionDatabaseType = colorCollectionDatabaseType;
            BarCode = barCode;
            Reflectances = reflectanceSet;
        }

        public override string ToString()
        {
            return String.Format("Name: {0}, Number: {1}", Name, Number);
        }

        /// <summary>
        /// Compares field by field; Color uses the struct's Equals and the rest go through
        /// object.Equals, so null on both sides counts as a match while LCh and Reflectances rely
        /// on their own Equals.
        /// </summary>
        public bool Equals(ColorItem other)
        {
            if (other == null) return false;

            if (ReferenceEquals(this, other)) return true;

            return Equals(other.Name, Name) && Equals(other.Number, Number) && other.Color.Equals(Color)
                && Equals(other.LCh, LCh) && Equals(other.ColorCollection, ColorCollection) && Equals(other.ColorCollectionPartNumber, ColorCollectionPartNumber) 
                && Equals(other.ColorCollectionDatabaseType, ColorCollectionDatabaseType)
                && Equals(other.Reflectances, Reflectances)
                && Equals(other.BarCode, BarCode);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            if (ReferenceEquals(this, obj)) return true;

            // Requires the exact runtime type ColorItem, so an instance of a derived class never
            // equals a ColorItem here.
            if (obj.GetType() != typeof(ColorItem)) return false;

            return Equals((ColorItem)obj);
        }

        /// <summary>
        /// Color, LCh and BarCode have public setters and take part in the hash, so changing one
        /// while the item sits in a hash-based collection leaves it filed under its old hash.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // ReSharper disable NonReadonlyFieldInGetHashCode
                int result = (Name != null ? Name.GetHashCode() : 0);
                // Each step multiplies the running value by 397 and XORs the next field's hash,
                // with null giving 0; unchecked lets the multiplication wrap instead of throwing,
                // e.g. a Name hash of 1 and a Number hash of 2 give 397 XOR 2 = 399.
                result = (result * 397) ^ (Number != null ? Number.GetHashCode() : 0);
                result = (result * 397) ^ Color.GetHashCode();
                result = (result * 397) ^ (LCh != null ? LCh.GetHashCode() : 0);
                result = (result * 397) ^ (ColorCollection != null ? ColorCollection.GetHashCode() : 0);
                result = (result * 397) ^ (ColorCollectionPartNumber != null ? ColorCollectionPartNumber.GetHashCode() : 0);
                result = (result * 397) ^ ColorCollectionDatabaseType.GetHashCode();
                result = (result * 397) ^ (Reflectances != null ? Reflectances.GetHashCode() : 0);
                result = (result * 397) ^ (BarCode != null ? BarCode.GetHashCode() : 0);
                return result;
                // ReSharper restore NonReadonlyFieldInGetHashCode            
            }
        }       
    }
}
