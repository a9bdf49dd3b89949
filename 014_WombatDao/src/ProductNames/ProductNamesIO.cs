/*
 * Base class for product-name readers that keep a list of ProductOptions for one database folder,
 * each entry holding four menu options and a product name. Entries come from ProductNames.xml in
 * that folder or, when the file is missing or holds no entries, from the database through the
 * subclass's LoadFromDatabase. The list can be written back as ProductNames.xml, in the same
 * element layout LoadFromXML reads, or as a CSV file. Subclasses supply the part number, name,
 * version and file type written into the headers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

using WombatDao.Properties;
using SoldaTix.ProductNames;
using SoldaTix.ProductOptions;
using SoldaTix.Utility;

namespace WombatDao.ProductNames
{
    public abstract class ProductNamesIO : IProductNamesIO
    {
        public const string ProductNamesXML = "ProductNames.xml";
        /// <summary>
        /// Shared state, replaced by Load and read by both save methods; if Load has not run, the
        /// saves write an empty list.
        /// </summary>
        protected List<ProductOptions> ProductOptions = new List<ProductOptions>();

        public string DatabasePath { get; private set; }

        /// <summary>
        /// The FileUtils field below takes its value from this delegate when each instance is
        /// created, so swapping the delegate affects only later instances.
        /// </summary>
        public static System.Func<IFileUtils> CreateFileUtils = () => new FileUtils();
        protected readonly IFileUtils FileUtils = CreateFileUtils();

        protected ProductNamesIO(string databasePath)
        {
          DatabasePath = databasePath;
        }

        /// <summary>
        /// The XML file takes priority; the database is queried only when the XML yields no
        /// entries, which includes the case where the file does not exist.
        /// </summary>
        public virtual List<ProductOptions> Load(bool isGetFromSQL)
        {
            ProductOptions = LoadFromXML();
            if (ProductOptions.Count == 0)
            {
                ProductOptions = LoadFromDatabase();
            }
            return ProductOptions;
        }

        /// <summary>
        /// Returns a fresh database load without storing it in ProductOptions, so a later save
        /// still writes the previous list.
        /// </summary>
        public List<ProductOptions> Reset()
        {
            return LoadFromDatabase();
        }

        public abstract List<ProductOptions> LoadFromDatabase();

        public List<ProductOptions> LoadFromXML()
        {
            var productOptions = new List<ProductOptions>();

            var xmlFile = FileUtils.PathCombine(DatabasePath, ProductNamesXML);
            if (!FileUtils.FileExist(xmlFile))
            {
                return productOptions;
            }

            // Each ProductName element needs Option children with ID 1 to 4, and First throws
            // InvalidOperationException if any is missing. The query is lazy and only runs inside
            // AddRange, so that error surfaces there.
            var xml = XDocument.Load(xmlFile);
            var productNames = xml.Root.Descendants("ProductName").Select(productNameElement => new
            {
                productNameElement,
                option1Node = productNameElement.Elements("Option").Where(c => (string)c.Attribute("ID") == "1").First()
            }).Select(entry => new
            {
                entry.productNameElement,
                entry.option1Node,
                option2Node = entry.productNameElement.Elements("Option").Where(c => (string)c.Attribute("ID") == "2").First()
            }).Select(entry => new
            {
                entry.productNameElement,
                entry.option1Node,
                entry.option2Node,
                option3Node = entry.productNameElement.Elements("Option").Where(c => (string)c.Attribute("ID") == "3").First()
            }).Select(entry => new
            {
                entry.productNameElement,
                entry.option1Node,
                entry.option2Node,
                entry.option3Node,
                option4Node = entry.productNameElement.Elements("Option").Where(c => (string)c.Attribute("ID") == "4").First()
            }).Select(entry => new ProductOptions(
                                entry.option1Node.Value,
                                entry.option2Node.Value,
                                entry.option3Node.Value,
                                entry.option4Node.Value,
                                XElementUtils.GetAttributeValue(entry.productNameElement, "Name")));
            productOptions.AddRange(productNames);
            return productOptions;
        }


        public string SaveAsCSV()
        {
            // The file is overwritten on each save; its first line holds name, part number,
            // version and folder, and the second line holds the column headings.
            var csvFile = FileUtils.PathCombine(DatabasePath, "MRDC_ProductNames.csv");
            using (var writer = new System.IO.StreamWriter(csvFile))
            {
                writer.WriteLine(string.Format("{0},{1},{2},{3}", Name, PartNumber, Version, DatabasePath));
                writer.WriteLine("Menu1,Menu2,Menu3,Menu4,ProductName");
                ProductOptions.ForEach(o => writer.WriteLine(o.ToCommaSeperatedString()));
            }
            return csvFile;
        }

        protected string XMLFile
        {
            get { return FileUtils.PathCombine(DatabasePath, ProductNamesXML); }
        }

        public string SaveAsXML(bool option2IsProductName)
        {
            var xmlFile = FileUtils.PathCombine(DatabasePath, ProductNamesXML);

            var doc = new XmlDocument();
            var productNamesElement = doc.CreateElement("ProductNames");
            productNamesElement.SetAttribute("part_number", PartNumber);
            productNamesElement.SetAttribute("name", Name);
            productNamesElement.SetAttribute("version", Version);
            productNamesElement.SetAttribute("filetype", FileType);

            foreach (var option in ProductOptions)
            {
                var productNameElement = doc.CreateElement("ProductName");
                // With option2IsProductName true and a non-empty Option2, Option2 becomes the
                // Name. For example, Option2 Satin with product Red gives Satin, while an empty
                // Option2 keeps Red.
                productNameElement.SetAttribute("Name", option2IsProductName && !string.IsNullOrEmpty(option.Option2) ? option.Option2 : option.ProductName);

                var option1Element = doc.CreateElement("Option");
                option1Element.SetAttribute("ID", "1");
                option1Element.InnerText = option.Option1;

                var option2Element = doc.CreateElement("Option");
                option2Element.SetAttribute("ID", "2");
                option2Element.InnerText = option.Option2;

                var option3Element = doc.CreateElement("Option");
                option3Element.SetAttribute("ID", "3");
                option3Element.InnerText = option.Option3;

                var option4Element = doc.CreateElement("Option");
                option4Element.SetAttribute("ID", "4");
                // Only Option4 is passed through StringUtils.EmptyStringIfNull before being set as
                // inner text.
                option4Element.InnerText = StringUtils.EmptyStringIfNull(option.Option4);

                productNameElement.AppendChild(option1Element);
                productNameElement.AppendChild(option2Element);
                productNameElement.AppendChild(option3Element);
                productNameElement.AppendChild(option4Element);
                productNamesElement.AppendChild(productNameElement);
            }

            doc.AppendChild(productNamesElement);
            doc.Save(xmlFile);
            // The return value is a message built from the Strings.RecordsSaved resource with the
            // entry count and file path, not the path alone.
            return string.Format(Strings.RecordsSaved, ProductOptions.Count, xmlFile);
        }

        public abstract string PartNumber { get; }
        public abstract string Name { get; }
        public abstract string Version { get; }
        public abstract string FileType { get; }
    }
}
