using System.IO;

namespace PriviDor.Dao
{
    /// <summary>
    /// Lays down the database definition (DBD) file a new Garrovia formula book is built on; the
    /// engine's FormulaBookDatabase.Initialize needs it in the book's folder.
    /// </summary>
    public class GarroviaFandeckResources
    {
        public const string FormulaBookDbdFileName = "formbook.dbd";

        private const string FormulaBookDbd =
            "record HEADER      FormulaBookName, {Major,Minor,SubMinor,SubSubMinor}{Title,Unit,Prefix,Suffix}, TerminationString\r\n" +
            "record COLOR       name, number, spare\r\n" +
            "record FORMULA     productLine, base, quantity, miscFlags, messageID, colorant[7], shot1[7], shot2[7], halfShot[7], quarterShot[7], cost[3]\r\n" +
            "record COLORANT    name\r\n" +
            "record CAN         name, shortName, volume\r\n" +
            "record PRODUCTLINE line, option2, option3\r\n";

        public virtual void CreateSourceDbdFiles(string directory)
        {
            Directory.CreateDirectory(directory);
            File.WriteAllText(Path.Combine(directory, FormulaBookDbdFileName), FormulaBookDbd);
        }
    }
}
