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
            /// <summary>
            /// The product the colour's formula is for (ColorCollectionItem.Product); null for
            /// colour items that carry none. Read by name, so code that only logs it does not load
            /// ColorCollectionItem, whose WPF member Mono cannot load.
            /// </summary>
            public string Product
            {
                get
                {
                    var property = colorCollectionItem.GetType().GetProperty("Product");
                    return property == null ? null : property.GetValue(colorCollectionItem, null) as string;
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
