/*
 * Holds a label's orientation, width and height, with value equality over all three. Two instances
 * with the same values compare equal and hash alike. The properties are settable, so changing one
 * also changes the hash code.
 */
namespace Dymo
{
    public class LabelInfo
    {
        public Orientation Orientation { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public LabelInfo()
        {
            Orientation = Orientation.Landscape;
            Width = 0;
            Height = 0;
        }

        public LabelInfo(Orientation orientation, int width, int height)
        {
            Orientation = orientation;
            Width = width;
            Height = height;
        }
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type check means an instance of a derived type never equals a LabelInfo.
            if (obj.GetType() != typeof(LabelInfo)) return false;
            return Equals((LabelInfo)obj);
        }

        public bool Equals(LabelInfo other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other.Orientation, Orientation) && other.Width == Width && other.Height == Height;
        }

        public override int GetHashCode()
        {
            // Combines the fields by multiplying by 397 and XOR-ing. unchecked lets the
            // multiplication wrap on overflow instead of throwing.
            unchecked
            {
                int result = Orientation.GetHashCode();
                result = (result * 397) ^ Width;
                result = (result * 397) ^ Height;
                return result;
            }
        }
    }
}
