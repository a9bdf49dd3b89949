using System.Collections.Generic;
using System.Linq;

namespace InstrumentDrivers
{
    /// <summary>
    /// Sort the Instrument Types so they are in alphabetical order from A to Z
    /// The exceptions being the instrument type 'None', which will always appear at the top,
    /// and the instrument type 'Virtual', which will always appear at the bottom
    /// </summary>
    public class InstrumentTypeComparer : IComparer<InstrumentType>
    {
        /// <summary>
        /// None sorts before every other type and Virtual after every other, the rest by enum name
        /// using culture-sensitive string comparison.
        /// </summary>
        public int Compare(InstrumentType x, InstrumentType y)
        {
            if (x == y)
            {
                return 0;
            }

            // The None checks come before the Virtual checks, so a None/Virtual pair yields -1
            // from either side and the ordering stays consistent.
            if (x == InstrumentType.None)
            {
                return -1;
            }

            if (y == InstrumentType.None)
            {
                return 1;
            }

            if (x == InstrumentType.Virtual)
            {
                return 1;
            }

            if (y == InstrumentType.Virtual)
            {
                return -1;
            }

            return string.Compare(x.ToString(), y.ToString());
        }
    }
}
