/*
 * Declares a Formulation class whose Formulate method takes no arguments and performs no work.
 */
namespace WombatLegacy.Formulation {
    public class Formulation {
        public void Formulate() {
        }
    }
}
