/*
 * Declares the two Form32 operations: a fresh formulation from target reflectances, and a
 * correction from mistint plus target reflectances. Both take the same database path, working
 * directory, colorant file, can, base and illuminant indexes, and effective shot size.
 */
using ColorLibWrapper.ColorSpace;
using log4net;

namespace Formulation.Formulation703
{
    /*
     * This wraps the Form32 DLL and hides the interop
     */
    public interface IForm32Engine
    {
        IForm32Result Formulate(string databasePath, string formulationPath, 
            string colorantFile, int canSelectionIndex, int baseSelectionIndex, int illuminantSelectionIndex, 
            int effectiveShotSize,
            double[] reflectances);

        IForm32Result Correct(string databasePath, string formulationPath,
            string colorantFile, int canSelectionIndex, int baseSelectionIndex, int illuminantSelectionIndex,
            int effectiveShotSize,
            double[] mistintReflectances, double[] targetReflectances);
    }
}
