/*
 * Supplies the list of can sizes. They are read from CANSIZES.INI in a chosen directory when that
 * file exists; otherwise a built-in list of 20 cans is used.
 */
using System.Collections.Generic;
using System.IO;
using SoldaTix.CanSizes;

namespace WombatLegacy.Dao
{
    public class DefaultCanSize
    {
        private const string DefaultCanSizeFile = "CANSIZES.INI";
        private readonly CanSizeIniFactory _canSizeIniFactory;
        private readonly string _defaultCanSizeFilePath;

        /// <summary>
        /// The INI path is fixed here, so a later change of the process working directory does not
        /// move it.
        /// </summary>
        public DefaultCanSize(string currentDirectory, CanSizeIniFactory canSizeIniFactory)
        {
            _canSizeIniFactory = canSizeIniFactory;
            _defaultCanSizeFilePath = Path.Combine(currentDirectory, DefaultCanSizeFile);
        }

        /// <summary>
        /// Uses the process working directory at the moment of construction and a new factory.
        /// </summary>
        public DefaultCanSize() : this(Directory.GetCurrentDirectory(), new CanSizeIniFactory()) { }

        /// <summary>
        /// The file's existence is checked on each call, so a file added or removed between calls
        /// changes the result. The method is virtual so it can be overridden.
        /// </summary>
        public virtual List<ICanSize> LoadDefaultCanSizes()
        {
            if (File.Exists(_defaultCanSizeFilePath))
            {
                return _canSizeIniFactory.CreateCanSizeIni(_defaultCanSizeFilePath).Cans;
            }
            
            // This fallback list is built fresh on each call, so callers may change it without
            // affecting later calls. The last constructor argument counts from 0 to 19 in list
            // order.
            return new List<ICanSize>()
            {
                new CanSize("Quart", "Quart", 32.0f, 0),
                new CanSize("Gallon", "Gallon", 128.0f, 1),
                new CanSize("5 Gallon", "5 Gallon", 640.0f, 2),
                new CanSize("Pint", "Pint", 16.0f, 3),
                new CanSize("1/2 Pint", "1/2 Pint", 8.0f, 4),
                new CanSize("250 ml", "250 ml", 8.4535f, 5),
                new CanSize("500 ml", "500 ml", 16.907f, 6),
                new CanSize("1 Liter", "1 Liter", 33.814f, 7),
                new CanSize("2 Liter", "2 Liter", 67.628f, 8),
                new CanSize("4 Liter", "4 Liter", 135.256f, 9),
                new CanSize("10 Liter", "10 Liter", 338.140f, 10),
                new CanSize("20 Liter", "20 Liter", 676.280f, 11),
                new CanSize("2.5 Liter", "2.5 Liter", 84.535f, 12),
                new CanSize("5 Liter", "5 Liter", 169.070f, 13),
                new CanSize("6 Liter", "6 Liter", 202.884f, 14),
                new CanSize("15 Liter", "15 Liter", 507.210f, 15),
                new CanSize("3 Liter", "3 Liter", 101.442f, 16),
                new CanSize("1 Litro", "1 Litro", 33.814f, 17),
                new CanSize("4 Litri", "4 Litri", 135.256f, 18),
                new CanSize("14 Litri", "14 Litri", 473.396f, 19)
            };
        }
    }
}
