/*
 * Prepares a Form32 working directory. Some methods build INI files from database settings,
 * selection indexes, shot size or reflectance arrays, while others copy colorant, max-min and sort
 * files from the database path, and one removes the refls INI. The interface fixes no call order,
 * so callers decide which files to write and when.
 */
using SoldaTix.Utility;

namespace Formulation.Formulation703
{
    /*
     * This builds and copies the Ini files used by Form32
     */
    public interface IForm32Factory
    {
        void BuildCanSizeIniFile(string databasePath, string formulationPath);
        void BuildFormIniFile(string databasePath, string formulationPath);
        void CopyColorantFiles(string databasePath, string colorantFile, string formulationPath);
        void CopyMaxMinFile(string databasePath, string formulationPath);
        void BuildTristIniFile(string formulationPath);
        void BuildCGTristIniFile(string formulationPath);
        void CopySortIniFile(string databasePath, string formulationPath);
        /// <summary>
        /// The refls and target INI files are both built from the target reflectances.
        /// </summary>
        void BuildReflsIniFile(double[] targetReflectances, string formulationPath);
        void BuildMistintIniFile(double[] mistintReflectances, string formulationPath);
        void BuildTargetIniFile(double[] targetReflectances, string formulationPath);
        /// <summary>
        /// Receives the same can, base and illuminant indexes that the IForm32Engine methods
        /// accept.
        /// </summary>
        void BuildChoicesIni(string databasePath, string formulationDirectory, string colorantFile, int canSelectionIndex, int baseSelectionIndex, int illuminantSelectionIndex);
        void BuildConfigIni(string databasePath, string formulationDirectory, int shotSize);
        void RemoveReflIniFile(string formulationPath);
    }
}
