using System.Collections.Generic;

namespace SoldaTix.ProductOptions
{
    public enum ECategoryType
    {
        // The first three menu levels by position: 015's 803 reader casts the level index to
        // this type. The product line is 014's Category3.
        CanVariable = 0,
        Category0 = CanVariable,
        BaseType = 1,
        Category1 = BaseType,
        ColorantType = 2,
        Category2 = ColorantType,
        ProductLine = 3,
        Category3 = ProductLine,
        TAG = 4,
    }

    /// <summary>
    /// One level of a database's product menu with the options offered at that level.
    /// </summary>
    public class Category
    {
        public Category(string name, ECategoryType type, List<Option> options)
        {
            Name = name;
            Type = type;
            Options = options ?? new List<Option>();
        }

        public string Name { get; private set; }
        public ECategoryType Type { get; private set; }
        public List<Option> Options { get; private set; }

        public override string ToString()
        {
            return string.Format("Name: {0}, Type: {1}, Options: {2}", Name, Type, Options.Count);
        }
    }
}
