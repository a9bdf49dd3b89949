/*
 * Exposes the names of enabled paint lines as a read-only StringCollection.
 */
using System.Collections.Specialized;

namespace WombatDao.CustomerFiles
{
    public interface IPaintLines
    {
        StringCollection EnabledPaintLines { get; }
    }
}
