namespace WombatLegacy.iMatch
{
    using System.Collections.Generic;
    using SoldaTix.CanSizes;
    using SoldaTix.Paint;

    /// <summary>
    /// Parses information from an IFS file.
    /// </summary>
    public interface IIFSParser
    {
        /// <summary>
        /// Parses the given colorant file and parses the corresponding IFS files. 
        /// </summary>
        /// <param name="ifsFiles">Collection of fullpath, filename pairs; keyed on filename, with filename and extension</param>
        /// <returns>List of parsed IFS file objects, which all contain the parsed headers.</returns>
        List<IIFSFile> ParseIFSFiles(Dictionary<string, string> ifsFiles);
        
        /// <summary>
        /// Takes the colorant file name, while GetColorantIdForColorantName takes a full path to
        /// it.
        /// </summary>
        Base903 ParseBaseInfo( string colorantFileName, IBase selectedBase, ICanSize canSize );
        /// <summary>
        /// Inverse lookup of GetColorantIdForColorantName. It maps an int id to its colorant name
        /// within one colorant file.
        /// </summary>
        string GetNameForColorantId( string colorantFileName, int id );
        List<string> GetSortedBaseNames(string colorantFileName);
        int GetColorantIdForColorantName( string pathToColorantFile, string colorantName );
    }
}
