/*
 * Holds a list of can names and a list of IFSColorant objects, set once through the constructor.
 */
using System.Collections.Generic;

namespace WombatLegacy.iMatch
{
    public class CansAndColorants
    {
        public List<string> Cans { get; private set; }
        public List<IFSColorant> Colorants { get; private set; }

        public CansAndColorants(List<string> cans, List<IFSColorant> colorants)
        {
            Cans = cans;
            Colorants = colorants;
        }
    }
}
