namespace SoldaTix
{
    /// <summary>
    /// Members the formula-book DAO (010 GarroviaDao) reads through the interfaces of a converter
    /// formula: the product of its colour, and splitting a pigment's volume into parts.
    /// </summary>
    public static class PriviDorExtensions
    {
        extension(IColorCollectionItem colorCollectionItem)
        {
            /// <summary>The product the colour's formula is for; null for colour items that carry none.</summary>
            public string Product
            {
                get
                {
                    var item = colorCollectionItem as ColorCollectionItem;
                    return item == null ? null : item.Product;
                }
            }
        }

        /// <summary>
        /// Splits the pigment's volume into the parts of the given delimiters (see
        /// PigmentQuantity.GetPartsFromVolume, the one implementation of IPigmentQuantity).
        /// </summary>
        public static void GetPartsFromVolume(this IPigmentQuantity pigmentQuantity, IDelimiters delimiters)
        {
            ((PigmentQuantity)pigmentQuantity).GetPartsFromVolume(delimiters);
        }
    }
}
