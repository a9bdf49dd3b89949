/*
 * Reports the EyeOne instrument types supported; this overridable method returns an empty list.
 */
using System.Collections.Generic;

namespace InstrumentDrivers.EyeOne
{
    public class SupportedEyeOneDevices
    {
        public virtual IEnumerable<InstrumentType> GetSupportedEyeOneDevices()
        {
            return new List<InstrumentType>();
        }
    }
}
