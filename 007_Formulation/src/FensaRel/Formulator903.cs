using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using ColorLibWrapper;
using ColorLibWrapper.ColorSpace;
using log4net;
using PriviDor.Dao;
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.Formulation;
using SoldaTix.Paint;
using SoldaTix.Utility;
using WombatLegacy.Formulation;
using WombatLegacy.iMatch;
using IDatabase = SoldaTix.IDatabase;

namespace Formulation.FensaRel
{
    /// <summary>
    /// Formulates and corrects colours for 903 paint databases by driving the GM formulation
    /// engine. Each public call extracts the colorant file into a shared temp folder and deletes it
    /// afterwards.
    /// </summary>
    public class Formulator903 : IFormulator
    {
        //The name of the directory that is created under the temp folder
        //The colorant files used by the math engine are extracted here
        private const string TempFolderName = "GMMathEngineColorantFiles";

        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        //The paint database access object, used to extract the IFS file and read delimiters and colorant colors
        private readonly IPaintLineDao _paintDatabaseDao;
        /// <summary>
        /// Not readonly because UpdateFormulationSettings can swap it.
        /// SetIlluminantFromIlluminantSelection also writes its Illuminants, so those changes land
        /// on the shared settings object.
        /// </summary>
        private IGMFormulationSettings _formulationSettings;
        //This object provides the functions to be used for parsing IFS and get base info, colorants names, color id
        private readonly IIFSParser _ifsParser;
        //The color_lib interface that wraps the color_lib wrapper
        private readonly IColorLib _colorLib;

        public Formulator903(IPaintLineDao paintDatabaseDao, IGMFormulationSettings formulationSettings, IColorLib colorLib)
        {
            _paintDatabaseDao = paintDatabaseDao;
            _formulationSettings = formulationSettings;
            _colorLib = colorLib;

            _ifsParser = new IFSParser();
        }

        public List<FormulationResult> Formulate(IDatabase paintDatabase, IReflectanceSet reflectances, IList<string> productOptionSelections, string productLine,
            string colorantFile, ICanSize canSize, IBaseSelection baseSelection, IIlluminantSelection illuminantSelection, 
            IList<IBase> availableBases)
        {
            //temp directory where the colorant file is extracted, it gets deleted after every call
            var tempDirPath = Path.Combine(Path.GetTempPath(), TempFolderName); 
            // Every call uses the same folder name under the temp path, so two calls running at
            // once would share and delete each other's files.
            var pathToColorantFile = Path.Combine(tempDirPath, colorantFile);

            try
            {
                //the work directory where GMFormulationsEngine.exe and other dependency files exist.
                var pathToWorkDirectory = Path.Combine(Directory.GetCurrentDirectory(), @"GMMathEngine\");
                // This must run before anything reads _formulationSettings.Illuminants, because
                // the first entry becomes the result illuminant and the colour-distance
                // illuminant.
                SetIlluminantFromIlluminantSelection(illuminantSelection);

                // Populate the reflectance for the formulation 
                double[,] formReflectances = GetReflectancesFromReflectanceSet(reflectances);

                if (!Directory.Exists(tempDirPath))
                {
                    Directory.CreateDirectory(tempDirPath);
                }

                // The engine and the IFS parser both read the colorant file from the temp folder,
                // so it has to be extracted before any base parsing or formulating.
                _paintDatabaseDao.ExtractIFSFile(paintDatabase, colorantFile, tempDirPath);

                //creates a formulator which can calculate formula for a given spectrophotometer output
                using (var formulator = new GMFormulationEngine(pathToWorkDirectory, _formulationSettings, _colorLib))
                {
                    //If auto selection is selected from GUI, perfom auto base selection.
                    List<Base903> autoBaseOrder;
                    // With auto base selection the method returns from inside the switch, so the
                    // manual-base code below only runs when AutoBaseSelect is false.
                    if (baseSelection.AutoBaseSelect)
                    {
                        //get the autobase order based on severity ordering
                        autoBaseOrder = GetAutoBaseOrder(pathToColorantFile, availableBases, canSize);

                        switch (_formulationSettings.BaseSelectionMethod)
                        {
                            case EBaseSelectionMethod.Traditional:
                                return DoTraditionalAutoBaseSelect(pathToColorantFile, formReflectances, canSize, paintDatabase, autoBaseOrder,
                                    formulator);
                            case EBaseSelectionMethod.Full:
                                return DoFullAutoBaseSelect(pathToColorantFile, formReflectances, canSize, paintDatabase, autoBaseOrder,
                                    formulator);
                            default:
                                // Any new EBaseSelectionMethod value has to get a case here, or
                                // auto base selection throws.
                                throw new ArgumentOutOfRangeException();
                        }
                    }

                    //do formulation when autobase selection is off
                    var selectedBase = GetBaseFromColorantFile(pathToColorantFile, baseSelection.Base, canSize);
                    var baseSettings = new BaseSettings(selectedBase,canSize);
                    var recipesOut = formulator.Formulate(pathToColorantFile, formReflectances, baseSettings,
                        GetOutOfStockColorants(paintDatabase.Path, pathToColorantFile), selectedBase.FullCombinatorial);

                    // The DEs have to be recalculated before the results are built, because
                    // GetFormulationResultsFrom filters and names recipes by dDE.
                    formulator.RecalculateDEsFormulation(formReflectances, recipesOut, selectedBase, GetDelimitersForPaintDatabase(paintDatabase));
                    //convert it to a list of formulationResults with can size info and pigment quantities
                    var formulations = GetFormulationResultsFrom(recipesOut, selectedBase, canSize, paintDatabase, pathToColorantFile,formReflectances);
                    if (formulations.Count != 0)
                    {
                        return formulations;
                    }
                    // An empty list means every recipe was filtered out. That happens for DE 5.0
                    // or more, too much volume, a dropped colorant or no pigments.
                    throw new Exception(WombatLegacy.Properties.Strings.FormulaWillNotFitInCan);
                }
            }
            finally
            {
                // This cleanup runs even when formulation throws. Only the directory delete is
                // guarded, so if the file delete fails, the original exception is replaced.
                FileUtils.DeleteFileIfExists(pathToColorantFile);
                try
                {
                    FileUtils.DeleteDirectoryIfExists(tempDirPath);
                }
                catch (Exception ex)
                {
                    Log.Warn(string.Format("Failed to cleanup formulation directory because of error [{0}]", ex.Message));
                }
            }
        }

        //return the out of stock colorant list
        private IList<int> GetOutOfStockColorants(string databasePath, string pathToColorantFile)
        {
            // Out-of-stock colorants come in as names and are mapped to the colorant ids the
            // engine expects.
            var colorantList = FormulaDisplayParser.GetOutOfStockColorants(databasePath).ToList();
            return colorantList.Select(oosc => _ifsParser.GetColorantIdForColorantName(pathToColorantFile, oosc)).ToList();
        }

        //set which illuminants the formulation settings use, this only depends on the manual illuminant selection from the GUI
        private void SetIlluminantFromIlluminantSelection(IIlluminantSelection illuminantSelection)
        {
            //manual illuminant selection
            if (!illuminantSelection.AutoIlluminantSelect)
            {
                // Each choice puts its own illuminant first and keeps the other two as
                // secondaries. The first entry matters most downstream. With auto illuminant
                // selection, whatever is already in the settings is left untouched.
                var selection = illuminantSelection.Illuminant;
                switch (selection)
                {
                    case EMatchriteIlluminant.Incandescent:
                        _formulationSettings.Illuminants = new[] { EIlluminantID.ILLUMINANT_ID_A, EIlluminantID.ILLUMINANT_ID_CWF_2, EIlluminantID.ILLUMINANT_ID_D65 };
                        break;
                    case EMatchriteIlluminant.Fluorescent:
                        _formulationSettings.Illuminants = new[] { EIlluminantID.ILLUMINANT_ID_CWF_2, EIlluminantID.ILLUMINANT_ID_A, EIlluminantID.ILLUMINANT_ID_D65 };
                        break;
                    default:
                        _formulationSettings.Illuminants = new[] { EIlluminantID.ILLUMINANT_ID_D65, EIlluminantID.ILLUMINANT_ID_CWF_2, EIlluminantID.ILLUMINANT_ID_A };
                        break;
                }
            }
        }

        //full auto base select, iterate through all the bases in the selection list and keep the base with the best match rating
        private List<FormulationResult> DoFullAutoBaseSelect(string pathToColorantFile, double[,] formReflectances, ICanSize canSize, IDatabase paintDatabase, List<Base903> baseSearchList, GMFormulationEngine formulator)
        {            
            // Without this check an empty list would fall through to the generic "cannot be
            // generated" error. This way the message names the colorant file.
            if (baseSearchList.Count == 0)
            {
                throw new InvalidDataException(string.Format("No valid bases found in colorant file [{0}]", Path.GetFileName(pathToColorantFile)));
            }

            var formulationResultsPerBase = new Dictionary<Base903, List<FormulationResult>>();
            Base903 selectedBase = null;
            // This is a sentinel start score. A base only wins if its best MatchRating is below
            // it, and lower is better.
            double lowestScore = 1000000;

            foreach (var b in baseSearchList)
            {
                var baseSettings = new BaseSettings(b, canSize);
                var recipesOut = formulator.Formulate(pathToColorantFile, formReflectances, baseSettings, GetOutOfStockColorants(paintDatabase.Path, pathToColorantFile), b.FullCombinatorial);

                formulator.RecalculateDEsFormulation(formReflectances, recipesOut, b, GetDelimitersForPaintDatabase(paintDatabase));
                var formulations = GetFormulationResultsFrom(recipesOut, b, canSize, paintDatabase, pathToColorantFile,formReflectances);

                //recipes per base store them
                formulationResultsPerBase.Add(b, formulations);

                // get best overall score across all recipes by base
                if (formulations.Count > 0 && formulations[0].MatchRating < lowestScore)
                {
                    lowestScore = formulations[0].MatchRating;
                    selectedBase = b;
                }
            }

            // This is null when every base produced zero results, or when no best rating came in
            // under the sentinel.
            if (selectedBase == null)
            {
                throw new FormulationException(WombatLegacy.Properties.Strings.FormulaCannotBeGenerated);
            }

            return formulationResultsPerBase[selectedBase];
        }

        //traditional auto base select, stops at the first base whose best formula meets the DE and metamerism targets
        private List<FormulationResult> DoTraditionalAutoBaseSelect(string pathToColorantFile, double[,] formReflectances, ICanSize canSize, IDatabase paintDatabase,
            List<Base903> baseSearchList, GMFormulationEngine formulator)
        {
            if (baseSearchList.Count == 0)
            {
                throw new InvalidDataException(string.Format("No valid bases found in colorant file [{0}]", Path.GetFileName(pathToColorantFile)));
            }

            var formulationResultsPerBase = new Dictionary<Base903, List<FormulationResult>>();
            Base903 selectedBase = null;
            double bestMatchScore = 100000; //Low is good.

            Log.Info("Performing 903 traditional Auto Base formulation");
            foreach (var b in baseSearchList)
            {
                //we get base settings which depends on the can size
                var baseSettings = new BaseSettings(b, canSize);
                Log.Info(string.Format("Performing formulation for Can Size[{0}] Base Display Name [{1}] Base Name [{2}] Base Id[{3}] Base Max Quantity [{4}] Base Min Quantity [{5}]", canSize.Name, b.DisplayName, b.Name, baseSettings.BaseId, baseSettings.MaxQuantity, baseSettings.MinQuantity));

                //generate the recipes for this base
                var recipesOut = formulator.Formulate(pathToColorantFile, formReflectances, baseSettings,
                    GetOutOfStockColorants(paintDatabase.Path, pathToColorantFile), b.FullCombinatorial);
                Log.Info(string.Format("Completed Formulation with {0} formula results", recipesOut.Length));

                formulator.RecalculateDEsFormulation(formReflectances, recipesOut, b, GetDelimitersForPaintDatabase(paintDatabase));
                var formulations = GetFormulationResultsFrom(recipesOut, b, canSize, paintDatabase, pathToColorantFile,formReflectances);

                Log.Info(string.Format("Generated {0} Formulation Results", formulations.Count));

                //recipes per base store them
                formulationResultsPerBase.Add(b, formulations);

                if (formulations.Count <= 0)
                {
                    Log.Warn(string.Format("Zero Results were generated for the Base [{0}]", b.DisplayName));
                    continue;
                }

                // if this DE is low, then accept this base as the best
                if (formulations[0].MatchRating < _formulationSettings.TraditionalDETarget && formulations[0].DE2 < _formulationSettings.TraditionalM2Target)
                {
                    selectedBase = b;
                    break;
                }

                // get best overall score across all recipes by base
                if (formulations[0].MatchRating < bestMatchScore)
                {
                    bestMatchScore = formulations[0].MatchRating;
                    selectedBase = b;
                }
            }

            if (selectedBase == null)
            {
                Log.Warn("Traditional Auto Base Selection failed to generate formulas for any base");
                throw new FormulationException(WombatLegacy.Properties.Strings.FormulaCannotBeGenerated);
            }

            Log.Info(string.Format("Traditional Auto Base Selection successful with selected Base [{0}]",selectedBase.DisplayName));
            return formulationResultsPerBase[selectedBase];
        }

        //Orders the available bases by the sorted base names of the colorant file and reads the base info for each of them
        private List<Base903> GetAutoBaseOrder(string pathToColorantFile, IList<IBase> availableBases, ICanSize canSize)
        {
            var autoBaseOrder = new List<Base903>();

            //return a sorted base ordering based on severity
            var sortedColumnOrderNames = _ifsParser.GetSortedBaseNames(pathToColorantFile);
            var sortedBaseOrder = new List<IBase>();

            //for each sorted base name take the first available base with that name
            foreach (var sortedBaseName in sortedColumnOrderNames)
            {
                foreach (var availableBase in availableBases)
                {
                    // Only the first available base with each name is taken. Names missing from
                    // availableBases are skipped, so the list can come back empty.
                    if (availableBase.Name == sortedBaseName)
                    {
                        sortedBaseOrder.Add(availableBase);
                        break;
                    }
                }                    
            }

            //for each one get the base settings and append it to the Auto selection code
            foreach (var baseSettings in sortedBaseOrder.Select(b => GetBaseFromColorantFile(pathToColorantFile, b, canSize)))
            {
                autoBaseOrder.Add(baseSettings);
            }

            return autoBaseOrder;
        }

        //builds the 2 x 31 reflectance matrix passed to the formulation engine
        private static double[,] GetReflectancesFromReflectanceSet(IReflectanceSet reflectances)
        {
            var reflMatrix = new double[2, 31];
            var nativeReflectances = reflectances.GetNativeReflectances();
            // A 16-point measurement is interpolated up before the length check. Any other length
            // besides 31 is rejected below.
            if (nativeReflectances.Length == 16)
            {
                nativeReflectances = ReflectanceConversion.Interpolate16To32(nativeReflectances);
            }

            if (nativeReflectances.Length != 31)
            {
                throw new InvalidDataException("The reflectance object passed to the formulation engine was not able to be scaled to a 31 pt reflectance spectrum");
            }

            for (var i = 0; i < nativeReflectances.Length; i++)
            {
                // the first row holds the reflectance as a fraction, always put 0 in the second row of this matrix
                reflMatrix[0, i] = nativeReflectances[i] / 100.0;
                reflMatrix[1, i] = 0;
            }
            return reflMatrix;
        }

        //get base from the colorant file                
        private Base903 GetBaseFromColorantFile(string colorantFilePath, IBase selectedBase, ICanSize canSize)
        {
            return _ifsParser.ParseBaseInfo(colorantFilePath, selectedBase, canSize);
        }

        //take the recipes from the formulation engine with the can size and base and turn them into formulation results
        private List<FormulationResult> GetFormulationResultsFrom(IEnumerable<RecipeOut> recipes, Base903 baseSelection, ICanSize canSize, SoldaTix.IDatabase database, string colorantFileName, double[,] targetReflectances)
        {
            //The list of formulations, each of which will have a pigment quantity for each formula generated
            var formulations = new List<FormulationResult>();
            var coreBase = new SoldaTix.Paint.Base(baseSelection);
            foreach (RecipeOut recipe in recipes)
            {
                // Recipes with a DE of 5.0 or more are never turned into results.
                if( recipe.dDE<5.0)
                {
                    //Recipes whose first pigment id is 1000 were generated with full combinatorial
                    var fullCombinatorial = recipes.First().nPigmentIDs[0]==1000;
                    // DE values can repeat, so formula names are not guaranteed to be unique.
                    var formulaName = baseSelection.Name + recipe.dDE;
                    double formulaTotalCost = 0.0;
                    double formulaPricePerGallon = 0.0;

                    var formResult = new FormulationResult(formulaName, recipe.dDE, recipe.dM1, formulaTotalCost,
                        formulaPricePerGallon, new Lab(0.0, 0.0, 0.0),
                        0, recipe.dDE, GetMatchRiteIlluminant(_formulationSettings.Illuminants[0]),
                        EFormulaColorantCombinationCategory.Traditional);

                    var pigmentQuantities = new List<IPigmentQuantity>();
                    var delimiters = GetDelimitersForPaintDatabase(database);

                    //the fill volume depends on whether the formula is full combinatorial:
                    //full combinatorial adds the colorant percentages on top of the max formulation volume and is limited by the max correction volume,
                    //otherwise the fill volume is derived from the prefill and the first quantity and is limited by the max formulation volume
                    double formFillVolumeOz;
                    double maxVolumeOz;
                    if (fullCombinatorial)
                    {
                        // Full combinatorial example: percentages summing to 10 with a 100 oz max
                        // formulation volume give 10/100*100+100 = 110 oz fill.
                        formFillVolumeOz = recipe.dPigmentQty.Sum() / 100d * baseSelection.MaxFormulationVolumeOz + baseSelection.MaxFormulationVolumeOz;
                        maxVolumeOz = baseSelection.MaxCorrectionVolumeOz;
                    }
                    else
                    {
                        // Here dPigmentQty[0] is the base share in percent. For example, a 90 oz
                        // prefill with 90% gives 90/0.9 = 100 oz. If the share is 0, the result is
                        // infinite and the formula is skipped.
                        formFillVolumeOz = baseSelection.PrefillOz / (recipe.dPigmentQty[0] / 100d);
                        maxVolumeOz = baseSelection.MaxFormulationVolumeOz;
                    }

                    // The small tolerance stops floating-point noise from rejecting a formula that
                    // fits exactly.
                    if (formFillVolumeOz > maxVolumeOz + 0.00001)
                    {
                        Log.WarnFormat("Skipping formula with total volume [{0}] larger than max volume [{1}]", formFillVolumeOz, maxVolumeOz);
                        continue;
                    }

                    var discountedColorant = false;
                    // Slot 0 is the base, so the colorants are slots 1 through 9. Quantities below
                    // 0.00001 count as absent.
                    for (var count = 1; count < 10; count++)
                    {
                        if (recipe.dPigmentQty[count] < 0.00001)
                        {
                            continue;
                        }
                        var colorId = recipe.nPigmentIDs[count];
                        var pigmentName = GetPigmentNameFromColorantFile(colorantFileName, colorId);
                        var vol = 0.0;

                        if (fullCombinatorial)
                        {
                            vol = recipe.dPigmentQty[count] / 100d * baseSelection.MaxFormulationVolumeOz;
                        }
                        else
                        {
                            // Full combinatorial volumes scale with the max formulation volume,
                            // while the others scale with the computed fill.
                            vol = recipe.dPigmentQty[count] / 100d * formFillVolumeOz;
                        }

                        var colorant = GetRGBForPigmentName(database, pigmentName);
                        var hexColor = ColorTranslator.ToHtml(colorant);
                        var pigmentQty = new PigmentQuantity
                        {
                            PigmentName = pigmentName,
                            Amount = vol,
                            ARGB = hexColor,
                            Delimiters = delimiters,
                            IsColorSquareVisible = true
                        };

                        //Because Pigment quantity can be read indistinguishably by volume or parts,
                        //we force a calculation of the parts from the given volume, so it doesn't try to do it later when the quantity is encrypted.
                        pigmentQty.GetPartsFromVolume(delimiters);

                        //Record the volume, then use it to get the parts
                        pigmentQty.GetVolumeFromParts();

                        // A colorant that rounds to zero would change the colour, so the whole
                        // recipe is dropped rather than shown without it.
                        if (pigmentQty.Amount == 0 && colorId !=0) //a colorant rounded down to nothing means the formula is discarded
                        {
                            Log.InfoFormat("Dropped colorant detected, discarding result with DE={0}", recipe.dDE);
                            discountedColorant = true;
                            break;
                        }

                        pigmentQuantities.Add(pigmentQty);
                    }

                    if (pigmentQuantities.Any() && !discountedColorant)
                    {
                        //Add the can and the pigments, keeping track of the total ORIGINAL can size
                        formResult.AddFormulaCanResult(new FormulaCanResult(true, canSize, coreBase, "", 0.0, canSize.Volume, pigmentQuantities));
                        formulations.Add(formResult);
                    }                    
                }
            }

            // Recipes that end up with the same pigment list after rounding are collapsed into one
            // result.
            return FormulaResultUtility.RemoveDuplicatePigmentLists(formulations);
        }

        //get the RGB color of a colorant from the paint database
        private Color GetRGBForPigmentName(IDatabase database, string name)
        {
            return _paintDatabaseDao.GetRGBForColorant(database, name);
        }

        //get the colorant name for a colorant id from the colorant file
        private string GetPigmentNameFromColorantFile(string colorantFileName, int id)
        {
            return _ifsParser.GetNameForColorantId(colorantFileName, id);
        }

        //Here we use the matchRite index to avoid the confusing mix of color_lib wrapper defined enums and color_lib defined enums. Taking from TintManager
        private static EMatchriteIlluminant GetMatchRiteIlluminant(EIlluminantID eIlluminantID)
        {
            // The variable starts at the enum default but is always overwritten, because every id
            // not listed throws.
            var returnIlluminant = new EMatchriteIlluminant();
            switch (eIlluminantID)
            {
                case EIlluminantID.ILLUMINANT_ID_C:
                case EIlluminantID.ILLUMINANT_ID_CWF_2:
                case EIlluminantID.ILLUMINANT_ID_DLF_7:
                case EIlluminantID.ILLUMINANT_ID_NBF_11:
                    returnIlluminant = EMatchriteIlluminant.Fluorescent;
                    break;
                case EIlluminantID.ILLUMINANT_ID_D50:
                case EIlluminantID.ILLUMINANT_ID_D55:
                case EIlluminantID.ILLUMINANT_ID_D65:
                case EIlluminantID.ILLUMINANT_ID_D75:
                case EIlluminantID.ILLUMINANT_ID_SPL_D65:
                case EIlluminantID.ILLUMINANT_ID_SPL_D75:
                    returnIlluminant = EMatchriteIlluminant.DayLight;
                    break;
                case EIlluminantID.ILLUMINANT_ID_A:
                case EIlluminantID.ILLUMINANT_ID_SPL_Hor:
                case EIlluminantID.ILLUMINANT_ID_TL83:
                case EIlluminantID.ILLUMINANT_ID_TL84:
                case EIlluminantID.ILLUMINANT_ID_TL85:
                case EIlluminantID.ILLUMINANT_ID_U30:
                    returnIlluminant = EMatchriteIlluminant.Incandescent;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("eIlluminantID");
            }
            return returnIlluminant;
        }

        //takes the mistint and target color data, sends them to the formulation engine and gets correction formulas back
        public List<FormulationResult> Correct(IDatabase paintDatabase, IReflectanceSet mistintReflectances, IReflectanceSet targetReflectances, IList<string> productOptionSelections, string productLine,
            string colorantFile, ICanSize canSize, BaseSelection baseSelection, IlluminantSelection illuminantSelection)
        {
            // This shares the temp folder and cleanup with Formulate. Here, though, a failing
            // directory delete is not caught.
            var tempDirPath = Path.Combine(Path.GetTempPath(), TempFolderName);
            var pathToColorantFile = Path.Combine(tempDirPath, colorantFile);

            try
            {
                var pathToWorkDirectory = Path.Combine(Directory.GetCurrentDirectory(), @"GMMathEngine\");
                SetIlluminantFromIlluminantSelection(illuminantSelection);

                // Populate the reflectances for the formulation 
                var mistintReflectancesArray = GetReflectancesFromReflectanceSet(mistintReflectances);
                var targetReflectancesArray = GetReflectancesFromReflectanceSet(targetReflectances);

                // throw an exception when the colors are too close together
                if (ColorsTooCloseTogether(mistintReflectancesArray, targetReflectancesArray, _formulationSettings.Illuminants[0]))
                {
                    throw new FormulationException(WombatLegacy.Properties.Strings.CorrectionFailedColorsTooClose);
                }
                if (!Directory.Exists(tempDirPath))
                {
                    Directory.CreateDirectory(tempDirPath);
                }

                _paintDatabaseDao.ExtractIFSFile(paintDatabase, colorantFile, tempDirPath);

                //creates a formulator which can calculate formula for a given spectrophotometer output
                using (var formulator = new GMFormulationEngine(pathToWorkDirectory, _formulationSettings, _colorLib))
                {
                    var selectedBase = GetBaseFromColorantFile(pathToColorantFile, baseSelection.Base, canSize);
                    var baseSettings = new BaseSettings(selectedBase, canSize);
                    //the min quantity is derived from the max formulation and max correction volumes of the base
                    baseSettings.MinQuantity = selectedBase.MaxFormulationVolumeOz / selectedBase.MaxCorrectionVolumeOz * 100;

                    var recipesOut = formulator.Correct(pathToColorantFile, mistintReflectancesArray,
                        targetReflectancesArray, baseSettings, GetOutOfStockColorants(paintDatabase.Path, pathToColorantFile), selectedBase.FullCombinatorial).ToArray();

                    if (recipesOut.Length == 0)
                    {
                        //No correction could be generated, tell the user
                        throw new FormulationException(Properties.Strings.CorrectionCannotBeGenerated);
                    }

                    // Shots are rounded before the results are built. CorrectFromFormula rounds
                    // them in RecalculateDEsCorrectionFromFormula and leaves MinQuantity unchanged.
                    formulator.ShotRoundOffCorrectionFromReflectance(recipesOut, selectedBase, GetDelimitersForPaintDatabase(paintDatabase));
                    var formulations = GetFormulationResultsFrom(recipesOut, selectedBase, canSize, paintDatabase, pathToColorantFile, targetReflectancesArray);

                    if (formulations.Count != 0)
                    {
                        return formulations;
                    }

                    throw new Exception(WombatLegacy.Properties.Strings.FormulaWillNotFitInCan);
                }
            }
            finally
            {
                FileUtils.DeleteFileIfExists(pathToColorantFile);
                FileUtils.DeleteDirectoryIfExists(tempDirPath);
            }
        }

        //checks whether the mistint and target colors differ by less than the tolerance in each of L, a and b
        private bool ColorsTooCloseTogether(double[,] mistintReflectances, double[,] targetReflectances, EIlluminantID illuminantSelection)
        {
            var misReflLab = new double[31];
            var targetReflLab = new double[31];
            for (var i = 0; i < 31; i++)
            {
                // The rows hold fractions; ColorLib takes percent, as SetNewDE passes them.
                misReflLab[i] = mistintReflectances[0, i] * 100;
                targetReflLab[i] = targetReflectances[0, i] * 100;
            }

            var mistintCielab = _colorLib.ReflToCIELab(misReflLab, GMFormulationEngine.ConvertToColorLibIllumObs(illuminantSelection));
            var targetCielab = _colorLib.ReflToCIELab(targetReflLab, GMFormulationEngine.ConvertToColorLibIllumObs(illuminantSelection));

            // Each axis is checked separately against this tolerance, so this is not a combined
            // colour difference.
            const double epsilon = 0.15;
            var colorsTooClose = (Math.Abs(mistintCielab.L - targetCielab.L) < epsilon &&
                                     Math.Abs(mistintCielab.A - targetCielab.A) < epsilon &&
                                     Math.Abs(mistintCielab.B - targetCielab.B) < epsilon);

            Log.InfoFormat("Target LAB={0}. Mistint LAB={1}.", targetCielab, mistintCielab);
            return colorsTooClose;
        }

        //correction from an existing formula: additions to the mistint's recipe, their shots rounded
        public List<FormulationResult> CorrectFromFormula(IDatabase paintDatabase, IReflectanceSet mistintReflectances, IReflectanceSet targetReflectances, IList<string> productOptionSelections, string productLine,
            string colorantFile, ICanSize canSize, BaseSelection baseSelection, IlluminantSelection illuminantSelection, IList<IPigmentQuantity> formula)
        {
            var tempDirPath = Path.Combine(Path.GetTempPath(), TempFolderName);
            var pathToColorantFile = Path.Combine(tempDirPath, colorantFile);

            try
            {
                // The formulation engine work directory (there are some formulation engine dlls and ini files there) 
                var pathToWorkDirectory = Path.Combine(Directory.GetCurrentDirectory(), @"GMMathEngine\");
                SetIlluminantFromIlluminantSelection(illuminantSelection);

                // Populate the reflectances for the formulation 
                var mistintReflectancesArray = GetReflectancesFromReflectanceSet(mistintReflectances);
                var targetReflectancesArray = GetReflectancesFromReflectanceSet(targetReflectances);

                // throw an exception when the colors are too close together
                if (ColorsTooCloseTogether(mistintReflectancesArray, targetReflectancesArray, _formulationSettings.Illuminants[0]))
                {
                    throw new FormulationException(WombatLegacy.Properties.Strings.CorrectionFailedColorsTooClose);
                }

                if (!Directory.Exists(tempDirPath))
                {
                    Directory.CreateDirectory(tempDirPath);
                }

                _paintDatabaseDao.ExtractIFSFile(paintDatabase, colorantFile, tempDirPath);

                using (var formulator = new GMFormulationEngine(pathToWorkDirectory, _formulationSettings, _colorLib))
                {
                    var selectedBase = GetBaseFromColorantFile(pathToColorantFile, baseSelection.Base, canSize);
                    var baseSettings = new BaseSettings(selectedBase, canSize);

                    var recipesOut = formulator.Correct(pathToColorantFile, mistintReflectancesArray,
                        targetReflectancesArray, baseSettings, GetOutOfStockColorants(paintDatabase.Path, pathToColorantFile), formula, selectedBase.PrefillOz, selectedBase.MaxCorrectionVolumeOz, selectedBase.FullCombinatorial);

                    if (recipesOut.Length == 0)
                    {
                        //No correction could be generated, tell the user
                        throw new FormulationException(Properties.Strings.CorrectionCannotBeGenerated);
                    }

                    formulator.RecalculateDEsCorrectionFromFormula(recipesOut, targetReflectancesArray, selectedBase, GetDelimitersForPaintDatabase(paintDatabase), formula, pathToColorantFile, baseSettings, selectedBase.FullCombinatorial);
                    var formulations = GetFormulationResultsFrom(recipesOut, selectedBase, canSize, paintDatabase, pathToColorantFile, targetReflectancesArray);

                    if (formulations.Count != 0)
                    {
                        return formulations;
                    }

                    throw new Exception(WombatLegacy.Properties.Strings.FormulaWillNotFitInCan);
                }
            }
            finally
            {
                FileUtils.DeleteFileIfExists(pathToColorantFile);
                FileUtils.DeleteDirectoryIfExists(tempDirPath);
            }
        }

        /// <summary>
        /// Formulation results and the volume-to-parts conversion both use these delimiters.
        /// </summary>
        public IDelimiters GetDelimitersForPaintDatabase(IDatabase paintDatabase)
        {
            return _paintDatabaseDao.GetDelimiters(paintDatabase);
        }

        /// <summary>
        /// Method update the existing formulation when parameters are changed
        /// </summary>
        /// <param name="newSettings"></param>
        public void UpdateFormulationSettings(IGMFormulationSettings newSettings)
        {
            _formulationSettings = newSettings;
        }
    }
}
