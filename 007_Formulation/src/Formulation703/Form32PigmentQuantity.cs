/*
 * Holds a pigment's name with whole-number ounces and shots, fixed by the constructor because each
 * setter is private.
 */
namespace Formulation.Formulation703
{
    public class Form32PigmentQuantity : IForm32PigmentQuantity
    {
        public Form32PigmentQuantity(string name, int ounces, int shots)
        {
            Name = name;
            Ounces = ounces;
            Shots = shots;
        }

        public string Name
        {
            get;
            private set;
        }

        public int Ounces
        {
            get;
            private set;
        }

        public int Shots
        {
            get;
            private set;
        }
    }
}
