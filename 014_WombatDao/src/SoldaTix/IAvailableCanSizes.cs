using System.Collections.Generic;

namespace SoldaTix.CanSizes
{
    /// <summary>
    /// The can sizes a saved formula may be mixed in (only WombatDao's customer files use it).
    /// </summary>
    public interface IAvailableCanSizes : IEnumerable<ICanSize>
    {
        void Add(ICanSize canSize);
    }
}
