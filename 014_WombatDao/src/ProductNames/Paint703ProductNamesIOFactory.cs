/*
 * Creates a ColorMatchingProductNames703IO for a given database path; Create is virtual and may be
 * overridden.
 */
using SoldaTix.ProductNames;

namespace WombatDao.ProductNames
{
    public class Paint703ProductNamesIOFactory : IProductNamesIOFactory
    {
        public virtual IProductNamesIO Create(string path)
        {
            return new ColorMatchingProductNames703IO(path);
        }
    }
}
