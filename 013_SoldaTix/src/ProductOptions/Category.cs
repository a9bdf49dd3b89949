using System.Collections.Generic;

namespace SoldaTix.ProductOptions
{
    public enum ECategoryType
    {
        TAG,
        Category0,
        Category1,
        Category2,
        Category3,
        CanVariable,
        BaseType,
        ColorantType,
        ProductLine,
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
