/*
 * Contract for an object whose single parameterless Update call carries out its work.
 */
namespace WombatDao
{
    public interface IFormulaBookToFandeckRGB
    {
        void Update();
    }
}
