using System.Collections.Generic;
using SoldaTix.CanSizes;

namespace WombatDao.CustomerFiles
{
    /// <summary>
    /// The can sizes a saved formula may be mixed in.
    /// </summary>
    public class AvailableCansizes : List<ICanSize>, IAvailableCanSizes
    {
    }
}
