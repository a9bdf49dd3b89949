/*
 * Pairs a can size index with a barcode string. Two pairs count as equal when their can size
 * indexes match, so hashed collections keep at most one entry per index whatever the barcode.
 */
namespace WombatLegacy.BaseBarcode
{
    public class CansizeBarcode
    {
        public CansizeBarcode(int canSizeIndex, string barcode)
        {
            CanSizeIndex = canSizeIndex;
            Barcode = barcode;
        }

        public int CanSizeIndex
        {
            get;
            set;
        }

        public string Barcode
        {
            get;
            set;
        }

        public bool Equals(CansizeBarcode other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Barcode is not compared, so two instances with the same index and different barcodes
            // are equal.
            return other.CanSizeIndex == CanSizeIndex;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof (CansizeBarcode)) return false;
            return Equals((CansizeBarcode) obj);
        }

        public override int GetHashCode()
        {
            return CanSizeIndex;
        }
    }
}
