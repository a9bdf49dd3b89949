using System.Collections.Generic;

namespace SoldaTix.CanSizes
{
    public interface ICanSizeINI
    {
        List<ICanSize> Cans { get; }
        int DefaultCanSizeIndex { get; }
    }

    public interface ICanSizeIniFactory
    {
        ICanSizeINI CreateCanSizeIni(IDatabase database);
        ICanSizeINI CreateCanSizeIni(string filePath);
    }

    public interface ICanSize
    {
        string Name { get; }
        string ShortName { get; }
        float Volume { get; }
        int Number { get; }
    }

    /// <summary>
    /// Can sizes of a database, read from its Cansizes.ini:
    /// [CanSizes] Count=n, Default=index of the default can (optional, else -1);
    /// [Can1] .. [Can n] Name, ShortName, Volume (US fluid ounces, decimal point).
    /// The cans are numbered from 0 in file order; a section without a Name is skipped.
    /// </summary>
    public class CanSizeINI : ICanSizeINI
    {
        private const string CanSizesSection = "CanSizes";

        public CanSizeINI(INIReader reader)
        {
            Cans = new List<ICanSize>();
            int count = reader.ReadInt(CanSizesSection, "Count");
            for (int i = 1; i <= count; i++)
            {
                string section = "Can" + i;
                string name = reader.ReadString(section, "Name");
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }
                Cans.Add(new CanSize(name, reader.ReadString(section, "ShortName"), (float)reader.ReadDoubleEnglish(section, "Volume"), Cans.Count));
            }

            DefaultCanSizeIndex = reader.ReadString(CanSizesSection, "Default").Length > 0 ? reader.ReadInt(CanSizesSection, "Default") : -1;
        }

        public List<ICanSize> Cans { get; private set; }
        public int DefaultCanSizeIndex { get; private set; }
    }
}
