/*
 * Supplies a fixed list of ten can sizes, numbered 0 to 9, used when no can size file exists.
 */
using System.Collections.Generic;

namespace SoldaTix.CanSizes
{
    class DefaulCanSizeINI : ICanSizeINI
    {
        #region ICanSizeINI Members

        public List<ICanSize> Cans
        {
            get
            {
                // A new list is built on every read, so any change a caller makes to it is not
                // kept.
                return new List<ICanSize>()
                    {
                        new CanSize("Quart", "", 32, 0),
                        new CanSize("Gallon", "", 128, 1),
                        new CanSize("5 Gallon", "", 640, 2),
                        new CanSize("Pint", "", 16, 3),
                        new CanSize("1/2 Pint", "", 8, 4),
                        new CanSize("250 ml", "", 8.4535F, 5),
						new CanSize("500 ml", "", 16.907F, 6),
                        new CanSize("1 Liter", "", 33.814F, 7),
                        new CanSize("2 Liter", "", 67.628F, 8),
                        new CanSize("4 Liter", "", 135.256F, 9)
                    };
            }
        }

        /// <summary>
        /// Always -1 for this built-in list.
        /// </summary>
        public int DefaultCanSizeIndex { get { return -1; } }

            #endregion
        }
}
