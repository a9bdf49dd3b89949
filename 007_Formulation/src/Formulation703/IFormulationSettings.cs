/*
 * Exposes the directory where formulation files live, read-only.
 */
namespace Formulation.Formulation703
{
    public interface IFormulationSettings
    {
        string FormulationDirectory { get; }
    }
}
