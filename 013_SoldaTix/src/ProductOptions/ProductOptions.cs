namespace SoldaTix.ProductOptions
{
    /// <summary>
    /// One product: its four menu selections and its product name.
    /// </summary>
    public class ProductOptions
    {
        public ProductOptions(string option1, string option2, string option3, string option4, string productName)
        {
            Option1 = option1 ?? "";
            Option2 = option2 ?? "";
            Option3 = option3 ?? "";
            Option4 = option4 ?? "";
            ProductName = productName;
        }

        /// <summary>
        /// A product line with a single menu level whose name is also the product name.
        /// </summary>
        public ProductOptions(string productLine) : this(productLine, "", "", "", productLine)
        {
        }

        public string Option1 { get; private set; }
        public string Option2 { get; private set; }
        public string Option3 { get; private set; }
        public string Option4 { get; private set; }
        public string ProductName { get; set; }

        /// <summary>
        /// "Option1,Option2,Option3,Option4,ProductName", the row format of the product names CSV.
        /// </summary>
        public string ToCommaSeperatedString()
        {
            return string.Format("{0},{1},{2},{3},{4}", Option1, Option2, Option3, Option4, ProductName);
        }

        public override string ToString()
        {
            return ToCommaSeperatedString();
        }
    }
}
