/*
 * Holds one CIELAB reading, its L, a and b values plus the identifier of the color specification
 * it belongs to, all set once by the constructor.
 */
namespace WombatLegacy.Cxf3
{
    public class Cxf3ColorCIELab
    {

        public double L { get; private set; }
        public double A { get; private set; }
        public double B { get; private set; }
        public string ColorSpecificationId { get; private set; }

        public Cxf3ColorCIELab(double l, double a, double b, string colorSpecificationId)
        {
            L = l;
            A = a;
            B = b;
            ColorSpecificationId = colorSpecificationId;
        }
    }
}
