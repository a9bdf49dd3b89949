/*
 * Holds the outcome of linking a product: the linked database's part number, the source product
 * name and the linked product name. All three are fixed at construction, and equality compares
 * them by value.
 */
namespace SoldaTix.ProductLinks
{
    public class LinkProductResult : ILinkProductResult
    {
        public LinkProductResult(string linkedDatabasePartNumber, string sourceProductName, string linkedProductName)
        {
            this.LinkedDatabasePartNumber = linkedDatabasePartNumber;
            this.SourceProductName = sourceProductName;
            this.LinkedProductName = linkedProductName;
        }

        public override string ToString()
        {
            return string.Format("LinkedDatabasePartNumber: {0}, SourceProductName: {1}, LinkedProductName: {2}", this.LinkedDatabasePartNumber, this.SourceProductName, this.LinkedProductName);
        }

        public bool Equals(LinkProductResult other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // The static object.Equals treats two null strings as equal.
            return Equals(other.LinkedDatabasePartNumber, this.LinkedDatabasePartNumber) && Equals(other.SourceProductName, this.SourceProductName) && Equals(other.LinkedProductName, this.LinkedProductName);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type check, so a subclass instance never equals this type.
            if (obj.GetType() != typeof(LinkProductResult)) return false;
            return Equals((LinkProductResult)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplies by 397 and xors across the three strings, counting null as 0;
                // unchecked lets the product wrap on overflow instead of throwing.
                int result = (this.LinkedDatabasePartNumber != null ? this.LinkedDatabasePartNumber.GetHashCode() : 0);
                result = (result * 397) ^ (this.SourceProductName != null ? this.SourceProductName.GetHashCode() : 0);
                result = (result * 397) ^ (this.LinkedProductName != null ? this.LinkedProductName.GetHashCode() : 0);
                return result;
            }
        }

        
        public string LinkedDatabasePartNumber { get; private set; }
        public string SourceProductName { get; private set; }
        public string LinkedProductName { get; private set; }
    }
}
