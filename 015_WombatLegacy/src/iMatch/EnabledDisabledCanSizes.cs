/*
 * Pairs a list of enabled can size names with a list of disabled ones; the constructor keeps the
 * caller's own list objects rather than copies.
 */
using System.Collections.Generic;

namespace WombatLegacy.iMatch
{
    public class EnabledDisabledCanSizes
    {
        public IList<string> EnabledCanSizes { get; private set; }
        public IList<string> DisabledCanSizes { get; private set; }

        public EnabledDisabledCanSizes(List<string> enabledCanSizes, List<string> disabledCanSizes)
        {
            EnabledCanSizes = enabledCanSizes;
            DisabledCanSizes = disabledCanSizes;
        }
    }
}
