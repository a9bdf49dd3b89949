/*
 * Drives one formulation or correction by the external Form32 routine, exchanging everything
 * through files in a job directory. The factory fills the directory with input INI files, Form32
 * is run on it, and the results parser reads what it leaves. Formulate and Correct share the same
 * input preparation and differ only in the reflectance files they add. Both run synchronously and
 * return the parsed result, or throw FormulationException when Form32 reports anything but
 * success.
 */
using System.IO;

namespace Formulation.Formulation703
{
    /// <summary>
    /// Runs one Form32 job: the factory writes the input files into the formulation directory,
    /// Form32 formulates there and leaves results.ini, which the results parser reads. A status
    /// other than StatusOk ends in a FormulationException with the matching message and the
    /// status as its error code.
    /// </summary>
    public class Form32Engine : IForm32Engine
    {
        /// <summary>
        /// Status codes returned by Formulate32; only StatusOk leads on to parsing results.
        /// </summary>
        public const int StatusOk = 0;
        public const int StatusNoFormula = 1;
        public const int StatusCantFitInCan = 2;
        public const int StatusOutOfStock = 3;
        public const int StatusColorsTooClose = 4;
        public const int StatusNoCorrection = 5;

        private readonly IForm32Factory _factory;
        private readonly IForm32 _form32;
        private readonly IForm32ResultsParser _resultsParser;

        /// <summary>
        /// Wires up the concrete factory, Form32 and parser; the other constructor accepts any
        /// implementations of the three interfaces.
        /// </summary>
        public Form32Engine()
            : this(new Form32Factory(), new Form32(), new Form32ResultsParser())
        {
        }

        public Form32Engine(IForm32Factory factory, IForm32 form32, IForm32ResultsParser resultsParser)
        {
            _factory = factory;
            _form32 = form32;
            _resultsParser = resultsParser;
        }

        public IForm32Result Formulate(string databasePath, string formulationPath, string colorantFile, int canSelectionIndex,
            int baseSelectionIndex, int illuminantSelectionIndex, int effectiveShotSize, double[] reflectances)
        {
            // Common inputs go first because this step creates the directory and deletes old
            // reflectance and results files; refls.ini written before it would be removed.
            BuildInputFiles(databasePath, formulationPath, colorantFile, canSelectionIndex, baseSelectionIndex, illuminantSelectionIndex, effectiveShotSize);
            _factory.BuildReflsIniFile(reflectances, formulationPath);
            return Run(formulationPath);
        }

        public IForm32Result Correct(string databasePath, string formulationPath, string colorantFile, int canSelectionIndex,
            int baseSelectionIndex, int illuminantSelectionIndex, int effectiveShotSize, double[] mistintReflectances, double[] targetReflectances)
        {
            BuildInputFiles(databasePath, formulationPath, colorantFile, canSelectionIndex, baseSelectionIndex, illuminantSelectionIndex, effectiveShotSize);
            // Correction writes target and mistint reflectances but no refls.ini; the removal step
            // has already deleted any left by an earlier run.
            _factory.BuildTargetIniFile(targetReflectances, formulationPath);
            _factory.BuildMistintIniFile(mistintReflectances, formulationPath);
            return Run(formulationPath);
        }

        private void BuildInputFiles(string databasePath, string formulationPath, string colorantFile, int canSelectionIndex,
            int baseSelectionIndex, int illuminantSelectionIndex, int effectiveShotSize)
        {
            // Does nothing if the directory already exists, so one formulation path can be reused
            // run after run.
            Directory.CreateDirectory(formulationPath);
            // Clearing earlier inputs and results first keeps a previous job's files from reaching
            // Form32 or the parser in this run.
            _factory.RemoveReflIniFile(formulationPath);
            _factory.BuildCanSizeIniFile(databasePath, formulationPath);
            _factory.BuildFormIniFile(databasePath, formulationPath);
            _factory.CopyColorantFiles(databasePath, colorantFile, formulationPath);
            _factory.CopyMaxMinFile(databasePath, formulationPath);
            _factory.BuildTristIniFile(formulationPath);
            _factory.BuildCGTristIniFile(formulationPath);
            _factory.CopySortIniFile(databasePath, formulationPath);
            _factory.BuildChoicesIni(databasePath, formulationPath, colorantFile, canSelectionIndex, baseSelectionIndex, illuminantSelectionIndex);
            _factory.BuildConfigIni(databasePath, formulationPath, effectiveShotSize);
        }

        private IForm32Result Run(string formulationPath)
        {
            var status = _form32.Formulate32(formulationPath);
            if (status != StatusOk)
            {
                // Results are not parsed on failure, and the status becomes the exception's error
                // code.
                throw new FormulationException(MessageForStatus(status), status);
            }
            return _resultsParser.ParseResults(formulationPath);
        }

        private static string MessageForStatus(int status)
        {
            switch (status)
            {
                case StatusNoFormula:
                    return Properties.Strings.FormulaCannotBeGenerated;
                case StatusCantFitInCan:
                    return Properties.Strings.FormulaCannotBeGeneratedCantFitInCan;
                case StatusOutOfStock:
                    return Properties.Strings.FormulaCannotBeGeneratedOutOfStock;
                case StatusColorsTooClose:
                    return Properties.Strings.ColorsTooCloseForCorrection;
                case StatusNoCorrection:
                    return Properties.Strings.CorrectionCannotBeGenerated;
                // Any status not listed, including negative ones, still throws, with the generic
                // message.
                default:
                    return Properties.Strings.GenericFormulationFailed;
            }
        }
    }
}
