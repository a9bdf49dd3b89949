/*
 * Holds one grouping key made of use type, sheen, product and base, plus the can-size barcodes
 * collected for it. Equality and hashing use only the four key strings. List operations such as
 * Contains and IndexOf therefore treat two items with the same key as the same item, whatever
 * their barcode lists hold.
 */
using System.Collections.Generic;

namespace WombatLegacy.BaseBarcode
{
    public class BaseBarcodeItem
    {
        public string UseType { get; private set; }
        public string Sheen { get; private set; }
        public string Product { get; private set; }
        public string Base { get; private set; }

        /// <summary>
        /// Starts empty and is filled by callers; it plays no part in Equals or GetHashCode.
        /// </summary>
        public IList<CansizeBarcode> CanSizeBarcodes { get; private set; }

        public BaseBarcodeItem(string useType, string sheen, string product, string @base)
        {
            UseType = useType;
            Sheen = sheen;
            Product = product;
            Base = @base;
            CanSizeBarcodes = new List<CansizeBarcode>();
        }

        public bool Equals(BaseBarcodeItem other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other.UseType, UseType) && Equals(other.Sheen, Sheen) && Equals(other.Product, Product) && Equals(other.Base, Base);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires an exact type match, so an instance of a derived type never equals a
            // BaseBarcodeItem.
            if (obj.GetType() != typeof(BaseBarcodeItem)) return false;
            return Equals((BaseBarcodeItem)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null field contributes 0, and unchecked lets the multiply by 397 wrap on
                // overflow instead of throwing.
                int result = UseType != null ? UseType.GetHashCode() : 0;
                result = (result * 397) ^ (Sheen != null ? Sheen.GetHashCode() : 0);
                result = (result * 397) ^ (Product != null ? Product.GetHashCode() : 0);
                result = (result * 397) ^ (Base != null ? Base.GetHashCode() : 0);
                return result;
            }
        }
    }
}
