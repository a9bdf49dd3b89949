/*
 * Writes a NAME.DAT file into a directory, creating the directory first if it is missing, with
 * part number, version and name on three lines.
 */
namespace WombatLegacy.Dao
{
    #region Usings

    using System.IO;
    using System.Text;
    using SoldaTix.Utility;

    #endregion

    public class NameDatBuilder : INameDatBuilder
    {
        private const string NameDatFileName = "NAME.DAT";
        private readonly IFileUtils _fileUtils;

        public NameDatBuilder(IFileUtils fileUtils)
        {
            _fileUtils = fileUtils;
        }

        /// <summary>
        /// Falls back to the concrete FileUtils; the other constructor lets any IFileUtils be
        /// supplied.
        /// </summary>
        public NameDatBuilder() : this(new FileUtils())
        {
        }

        public void BuildNameDatFile(string directory, string name, string partnumber, string version)
        {
            if (!_fileUtils.DirectoryExist(directory))
            {
                _fileUtils.CreateDirectory(directory);
            }

            string nameDatFile = Path.Combine(directory, NameDatFileName);

            var contents = new StringBuilder();
            // PaintDatabaseFactory reads these lines back in this order, taking the first as its
            // version number, the second as NAME.DAT version and the third as database name.
            contents.AppendLine(partnumber);
            contents.AppendLine(version);
            contents.AppendLine(name);

            _fileUtils.WriteAllText(nameDatFile, contents.ToString(), Encoding.Default);
        }
    }
}
