/*
 * Implements IFormulator by running an IForm32Engine and turning its output into sorted,
 * de-duplicated FormulationResult lists. Formulate and Correct follow the same sequence. They turn
 * the can, base and illuminant choices into integers and convert reflectances for the paint
 * database. They then derive the shot size from the database delimiters, call the engine, load the
 * default can sizes and alternate base names from the database path, and build results with
 * FormulationResultsBuilder. The results are sorted by colorant combination before duplicate
 * pigment lists are removed. CorrectFromFormula passes its arguments to Correct.
 */
using System.Collections.Generic;
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.Formulation;
using SoldaTix.Paint;
using WombatDao;
using WombatLegacy.Dao;
using WombatLegacy.Formulation;
using BaseSelection = SoldaTix.Formulation.BaseSelection;

namespace Formulation.Formulation703
{
    public class Formulator703 : IFormulator
    {
        private readonly IForm32Engine _form32Engine;
        private readonly IFormulationSettings _settings;
        private readonly IPaintDatabaseDao _paintDatabaseDao;
        private readonly CanSizeIniFactory _canSizeIniFactory;
        private readonly ColorCombinationsSorter _colorCombinationsSorter;
        
        public Formulator703(IForm32Engine form32Engine, IFormulationSettings settings, IPaintDatabaseDao paintDatabaseDao, ColorCombinationsSorter colorCombinationsSorter, CanSizeIniFactory canSizeIniFactory)
        {
            _form32Engine = form32Engine;
            _settings = settings;
            _paintDatabaseDao = paintDatabaseDao;
            _colorCombinationsSorter = colorCombinationsSorter;
            _canSizeIniFactory = canSizeIniFactory;
        }

        public IDelimiters GetDelimitersForPaintDatabase(IDatabase paintDatabase)
        {
            return _paintDatabaseDao.GetDelimiters(paintDatabase);
        }
        
        public List<FormulationResult> Formulate(IDatabase paintDatabase, IReflectanceSet reflectances,
             IList<string> productOptionSelections, string productLine, string colorantFile, ICanSize canSize,
            IBaseSelection baseSelection, IIlluminantSelection illuminantSelection, IList<IBase> availableBases)
        {
            // The can size's Number is what the engine receives as its can selection.
            var canNumberSelection = canSize.Number;
            var baseSelectionNumber = DetermineBaseSelectionIndex(baseSelection);
            var illuminantSelectionIndex = DetermineIlluminantSelectionIndex(illuminantSelection, colorantFile);
            // The reflectance set is converted for this paint database before it is handed to the
            // engine.
            var substrate_refls = Form32Utility.GetRefls16ForPaintDatabase(reflectances, paintDatabase);
            var delimiters = GetDelimitersForPaintDatabase(paintDatabase);
            // The same ShotSizeUtility calculation is used again inside the builder, so the engine
            // and the rescaling of results use the same minor unit.
            var shotsizeUnit = ShotSizeUtility.CalculateSmallestDispensibleUnit(delimiters);
            var results = _form32Engine.Formulate(paintDatabase.Path, _settings.FormulationDirectory, colorantFile,
                canNumberSelection, baseSelectionNumber, illuminantSelectionIndex, shotsizeUnit, substrate_refls);
            // The can sizes and alternate base names are reloaded from the database path on every
            // call. They feed the display-name lookup in the builder.
            var defaultCanSizes = LoadCanSizesIni(paintDatabase.Path);
            var altNames = new BaseTblFactory().LoadAlternateBaseNames(paintDatabase.Path, defaultCanSizes);
            var resultsBuilder = new FormulationResultsBuilder(delimiters, altNames, _paintDatabaseDao, paintDatabase, colorantFile);
            var formulationResults = resultsBuilder.BuildFormulationResults(results, canSize);
            // Sorting runs before duplicate removal, so the removal works on the sorted list.
            return FormulaResultUtility.RemoveDuplicatePigmentLists(_colorCombinationsSorter.SortFormulationResults(paintDatabase.Path, colorantFile, formulationResults));
        }

        public List<FormulationResult> CorrectFromFormula(IDatabase paintDatabase, IReflectanceSet mistintReflectances, IReflectanceSet targetReflectances,
            IList<string> productOptionSelections, string productLine, string colorantFile,
            ICanSize canSize, BaseSelection baseSelection, IlluminantSelection illuminantSelection, IList<IPigmentQuantity> recipe)
        {
            // This runs the same correction as Correct with the matching arguments.
            return Correct(paintDatabase, mistintReflectances, targetReflectances, productOptionSelections, productLine, colorantFile, canSize, baseSelection, illuminantSelection);
        }

        public List<FormulationResult> Correct(IDatabase paintDatabase, IReflectanceSet mistintReflectances, IReflectanceSet targetReflectances,
            IList<string> productOptionSelections, string productLine, string colorantFile, 
            ICanSize canSize, BaseSelection baseSelection, IlluminantSelection illuminantSelection)
        {
            var canNumberSelection = canSize.Number;
            
            var baseSelectionNumber = DetermineBaseSelectionIndex(baseSelection);
            var illuminantSelectionIndex = DetermineIlluminantSelectionIndex(illuminantSelection, colorantFile);
            
            // Both the mistinted and the target reflectances are converted for the database and
            // sent to the engine together.
            var mistint_refls = Form32Utility.GetRefls16ForPaintDatabase(mistintReflectances, paintDatabase);
            var target_refls = Form32Utility.GetRefls16ForPaintDatabase(targetReflectances, paintDatabase);
            var shotsizeUnit = ShotSizeUtility.CalculateSmallestDispensibleUnit(GetDelimitersForPaintDatabase(paintDatabase));

            var results = _form32Engine.Correct(paintDatabase.Path, _settings.FormulationDirectory, colorantFile, 
                canNumberSelection, baseSelectionNumber, illuminantSelectionIndex, shotsizeUnit, mistint_refls, target_refls);

            var defaultCanSizes = LoadCanSizesIni(paintDatabase.Path);
            var altNames = new BaseTblFactory().LoadAlternateBaseNames(paintDatabase.Path, defaultCanSizes);
            // The delimiters are fetched from the DAO again here for the builder, rather than
            // reused from the shot-size step.
            var resultsBuilder = new FormulationResultsBuilder(GetDelimitersForPaintDatabase(paintDatabase), altNames, _paintDatabaseDao, paintDatabase, colorantFile);
            var formulationResults = resultsBuilder.BuildFormulationResults(results, canSize);
            return FormulaResultUtility.RemoveDuplicatePigmentLists(_colorCombinationsSorter.SortFormulationResults(paintDatabase.Path, colorantFile, formulationResults));
        }

        private List<ICanSize> LoadCanSizesIni(string databasePath)
        {
            return new DefaultCanSize(databasePath, _canSizeIniFactory).LoadDefaultCanSizes();
        }

        /// <summary>
        /// The value 0 stands for automatic base selection. Otherwise the chosen base's number is
        /// used, so a manual pick with BaseNumber 3 gives 3.
        /// </summary>
        private static int DetermineBaseSelectionIndex(IBaseSelection baseSelection)
        {
            return baseSelection.AutoBaseSelect ? 0 : baseSelection.Base.BaseNumber;
        }

        /// <summary>
        /// With automatic illuminant selection, the illuminant comes from the colorant file.
        /// Otherwise the chosen illuminant is used. Either enum value is cast to int for the
        /// engine.
        /// </summary>
        private static int DetermineIlluminantSelectionIndex(IIlluminantSelection illuminantSelection, string colorantFile)
        {
            return illuminantSelection.AutoIlluminantSelect ?
                (int)Form32Utility.DetermineAutoIlluminantFor(colorantFile) :
                (int)illuminantSelection.Illuminant;
        }
    }
}
