/*
 * Pairs a name with a number string, both set once at construction.
 */
namespace WombatLegacy.Printer {
    public class AccentColor {
        public AccentColor(string name, string number) {
            Name = name;
            Number = number;
        }

        public string Name { get; private set; }
        public string Number { get; private set; }
    }
}
