/*
 * Pairs a tinter name with its protocols, copied into a new list and wrapped read-only, so later
 * changes to the passed sequence don't show through Protocols.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WombatLegacy.Tinters
{
    public class SupportedTinter
    {
        public string Name { get; private set; }

        public ReadOnlyCollection<IProtocol> Protocols { get; private set; }

        public SupportedTinter(string name, IEnumerable<IProtocol> protocols)
        {
            Name = name;
            Protocols = new List<IProtocol>(protocols).AsReadOnly();
        }       
    }
}
