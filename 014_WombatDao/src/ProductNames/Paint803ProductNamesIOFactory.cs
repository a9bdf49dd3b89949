/*
 * Creates a ColorMatchingProductNames803IO for a given database path; Create is virtual and may be
 * overridden.
 */
using SoldaTix.ProductNames;

namespace WombatDao.ProductNames
{
    public class Paint803ProductNamesIOFactory : IProductNamesIOFactory
    {
        public virtual IProductNamesIO Create(string path)
        {
            return new ColorMatchingProductNames803IO(path);
        }
    }
}
