/*
 * Writes ProductNames.xml for a database by picking a product-names reader from the database type,
 * loading its entries and saving them as XML. The three static factory delegates are read once in
 * the constructor, so replacing them only affects generators created afterwards. UseOption is
 * passed to SaveAsXML and decides which name is written for each entry.
 */
using System;

using SoldaTix;
using SoldaTix.ProductNames;
using WombatDao.MatchRite;

namespace WombatDao.ProductNames
{
    public class ProductNameGenerator : IProductNameGenerator
    {
        public bool UseOption { get; set; }

        /// <summary>
        /// Static and writable, so any code can swap the factories that later constructions use.
        /// </summary>
        public static Func<EFormulaBookSchema, EApplicationType, IProductNamesIOFactory> CreateFormulaBookFactory = (schemaVersion, applicationType) => new FormulaBookProductNamesIOFactory(schemaVersion, applicationType);
        public static Func<IProductNamesIOFactory> CreatePaint703Factory = () => new Paint703ProductNamesIOFactory();
        public static Func<IProductNamesIOFactory> CreatePaint803Factory = () => new Paint803ProductNamesIOFactory();

        private readonly IProductNamesIOFactory _productNamesFactoryFormulaBook;
        private readonly IProductNamesIOFactory _productNamesFactoryPaint703;
        private readonly IProductNamesIOFactory _productNamesFactoryPaint803;

        public ProductNameGenerator(EFormulaBookSchema formulaBookSchema, EApplicationType applicationType)
        {
            _productNamesFactoryFormulaBook = CreateFormulaBookFactory(formulaBookSchema, applicationType);
            _productNamesFactoryPaint703 = CreatePaint703Factory();
            _productNamesFactoryPaint803 = CreatePaint803Factory();
        }

        /// <summary>
        /// Load runs before SaveAsXML so the save has entries to write; what Load reads depends on
        /// the reader returned for the database type.
        /// </summary>
        public void GenerateProductNamesFile(IDatabase database)
        {
            var productNames = GetProductNamesIO(database);
            productNames.Load(false);
            productNames.SaveAsXML(UseOption);
        }

        private IProductNamesIO GetProductNamesIO(IDatabase database)
        {
            IProductNamesIO productNames;
            switch (database.Type)
            {
                // A Paint703 database whose part number starts with cf703, cfh703 or cfl703, in
                // any letter case, uses the 703 reader, and any other part uses the 803 reader.
                // For example, CFH703-A gives 703 and CF803-A gives 803. A null Part throws.
                case EDatabaseType.Paint703:
                    productNames = database.Part.ToLower().StartsWith("cf703") ||
                                   database.Part.ToLower().StartsWith("cfh703") ||
                                   database.Part.ToLower().StartsWith("cfl703")
                                       ? _productNamesFactoryPaint703.Create(database.Path)
                                       : _productNamesFactoryPaint803.Create(database.Path);
                    break;
                case EDatabaseType.FormulaBook:
                    productNames = _productNamesFactoryFormulaBook.Create(database.Path);
                    break;
                // Any other type, including PaintLine, throws ApplicationException.
                default:
                    throw new ApplicationException(string.Format("Database of type {0} does not support ProductNames.xml generation.", database.Type));
            }
            return productNames;
        }
    }
}
