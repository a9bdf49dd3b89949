using System.Collections.Generic;
using System.Xml.Linq;
using SoldaTix.Formulation;
using SoldaTix.Paint;

namespace WombatLegacy.Formulation
{
    /// <summary>
    /// This interface is for the classes that wants to work with <see cref="SoldaTix.Formulation.IBaseSelection"/> of the 803 Formulator.
    /// </summary>
    public interface IFormulatorHelper803
    {
        /// <summary>
        /// Create base xml element.
        /// </summary>
        /// <param name="baseSelection"> Base selection instance. </param>
        /// <param name="availableBases"> Available base. </param>
        /// <returns> Base element. </returns>
        XElement CreateBaseElement(IBaseSelection baseSelection, IEnumerable<IBase> availableBases);
    }
}
