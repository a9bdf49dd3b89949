/*
 * Drives a native formulation engine through GMMathEngineWrapper to compute and correct paint
 * recipes from spectral reflectances, then adjusts what it returns. Formulate and both Correct
 * overloads follow one sequence: load the IFS file and apply illuminants and base limits, zero the
 * cost slot of each out-of-stock colorant, pass target reflectances, run the engine, restore the
 * saved colorant values and read RecipeOut results. The results hold component shares as
 * percentages in dPigmentQty, and index 0 is treated as the prefill. The shot round-off methods
 * convert these shares to ounces, round them through the delimiters and convert them back, and the
 * RecalculateDEs methods then resynthesize spectra, recompute DE with ColorLib and sort. One
 * engine instance lives from construction until Dispose and keeps its state between calls, so each
 * run applies the settings again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoldaTix;
using SoldaTix.Paint;
using ColorLibWrapper;
using ColorLibWrapper.ColorSpace;
using WombatLegacy.iMatch;

namespace Formulation.FensaRel
{
    /// <summary>
    /// Wraps the calls to the GM Math Engine dlls
    /// </summary>
    public class GMFormulationEngine : IDisposable
    {
        /// <summary>
        /// Kept so RecalculateDEsCorrectionFromFormula can destroy the engine and create it again
        /// from the same folder.
        /// </summary>
        private readonly string _dllFilesPath;
        private readonly IGMFormulationSettings _settings;
        private readonly IColorLib _colorLib;
        /// <summary>
        /// The single engine handle shared by every method; whatever one call loads or sets (IFS
        /// file, reflectances, colorant values, mistint recipe) is still in it for the next call.
        /// </summary>
        private readonly GMMathEngineWrapper _wrapper = new GMMathEngineWrapper();

        /// <summary>
        /// Creates the native engine at once, so each instance holds one until Dispose destroys it.
        /// </summary>
        public GMFormulationEngine(
            string dllFilesPath,
            IGMFormulationSettings settings,
            IColorLib colorLib
            )
        {
            _dllFilesPath = dllFilesPath;
            _settings = settings;
            _colorLib = colorLib;
            
            _wrapper.CreateGMMathEngine(dllFilesPath);
        }

        /// <summary>
        /// Unlike the Correct overloads, this applies the settings before the out-of-stock
        /// colorants are edited; the results are rescaled so each recipe's quantities total 100.
        /// </summary>
        public RecipeOut[] Formulate(string ifsFilePath, double[,] reflectances, IBaseSettings baseSettings, IList<int> outOfStockColorants, Boolean fullCombinatorial)
        {
            ApplyGMMathEngineSettings(ifsFilePath, baseSettings, fullCombinatorial);

            //
            // Formula Engine does not support out of stock items like the Correction Engine does.  
            // In order to avoid using the correction engine for "out of stocks" we can set the amount of the out-of-stock colorant
            // to zero for the duration of the formula run.
            //
            short paintId = 1;
            double density = 0;
            double cost = 0.0;
            short isPaint = 0;
            // Keyed by colorant id, this holds each colorant's original paint id, density, cost
            // and paint flag so the edit can be undone after the run; the four locals above are
            // only ref buffers that GetColorant overwrites on each pass.
            var savedColorants = new Dictionary<int, Tuple<short, double, double, short>>();
            foreach (var item in outOfStockColorants)
            {
                _wrapper.GetColorant(item, ref paintId, ref density, ref cost, ref isPaint);
                savedColorants[item] = Tuple.Create(paintId, density, cost, isPaint);
                // Writes the colorant back unchanged except for its cost slot, which becomes 0 for
                // the run.
                _wrapper.SetColorant(item, paintId, density, 0.0, isPaint);
            }
            
            _wrapper.SetReflectances(reflectances);
            _wrapper.Formulate();

            // Reset the correct cost for the out-of-stock items
            foreach (var saved in savedColorants)
            {
                // Puts the saved values back so the engine's colorant table matches the IFS data
                // again for later calls.
                _wrapper.SetColorant(saved.Key, saved.Value.Item1, saved.Value.Item2, saved.Value.Item3, saved.Value.Item4);
            }

            // Renormalize the results
            var ret = CorrectPigmentQuantities(_wrapper.GetResults());
            return ret;
        }

        /// <summary>
        /// Rescales each recipe's dPigmentQty in place so its entries sum to 100, and returns the
        /// same array; for example, quantities 1 and 3 total 4 and become 25 and 75. If a recipe's
        /// quantities sum to zero, double division turns every entry into NaN and does not throw.
        /// </summary>
        private static RecipeOut[] CorrectPigmentQuantities(RecipeOut[] recipes)
        {
            foreach (var recipe in recipes)
            {
                var total = recipe.dPigmentQty.Sum();
                for (int i = 0; i < recipe.dPigmentQty.Length; i++)
                {
                    recipe.dPigmentQty[i] = recipe.dPigmentQty[i]/total*100;
                }
            }
            return recipes;    
        }

        /// <summary>
        /// Corrects against a measured mistint. Out-of-stock colorants get a zero cost slot, then
        /// the settings and target reflectances are loaded and the engine corrects from
        /// mistintReflectances. The colorants are then restored and the first result is dropped.
        /// </summary>
        public RecipeOut[] Correct(string ifsFilePath, double[,] mistintReflectances, double[,] targetReflectances, IBaseSettings baseSettings, IList<int> outOfStockColorants, Boolean fullCombinatorial)
        {
            //
            // Correction Engine does not support out of stock items, so set to zero cost to
            // avoid secondary corrections in the case the correct recipe utilizes an out of stock item
            //
            short paintId = 1;
            double density = 0;
            double cost = 0.0;
            short isPaint = 0;
            var savedColorants = new Dictionary<int, Tuple<short, double, double, short>>();
            foreach (var item in outOfStockColorants)
            {
                _wrapper.GetColorant(item, ref paintId, ref density, ref cost, ref isPaint);
                savedColorants[item] = Tuple.Create(paintId, density, cost, isPaint);
                _wrapper.SetColorant(item, paintId, density, 0, isPaint);
            }

            ApplyGMMathEngineSettings(ifsFilePath, baseSettings, fullCombinatorial);
            _wrapper.SetReflectances(targetReflectances);

            // The last argument is 100 minus the base's minimum quantity; a MinQuantity of 85
            // passes 15.
            _wrapper.Correct(mistintReflectances, 1, 100 - baseSettings.MinQuantity);
            foreach (var saved in savedColorants)
            {
                _wrapper.SetColorant(saved.Key, saved.Value.Item1, saved.Value.Item2, saved.Value.Item3, saved.Value.Item4);
            }

            // An empty result set comes out of Skip(1) as an empty array.
            var recipes = _wrapper.GetResults();

            // Remove the prefill data from results.
            return recipes.Skip(1).ToArray();
        }

        /// <summary>
        /// Corrects a mistint whose recipe is known. The recipe is rebuilt as a RecipeOut with the
        /// prefill as component 0 and handed to the engine, and the correction limit depends on how
        /// much of maxCorrectAmount the mistint already uses. Unlike the other overload, this
        /// returns every result.
        /// </summary>
        public RecipeOut[] Correct(string ifsFilePath, double[,] mistintReflectances, double[,] targetReflectances, IBaseSettings baseSettings, IList<int> outOfStockColorants, IList<IPigmentQuantity> mistintRecipe, double preFillAmount, double maxCorrectAmount, Boolean fullCombinatorial)
        {
            //
            // Correction Engine does not support out of stock items, so set to zero cost to
            // avoid secondary corrections in the case the correct recipe utilizes an out of stock item
            //
            short paintId = 1;
            double density = 0;
            double cost = 0.0;
            short isPaint = 0;
            var savedColorants = new Dictionary<int, Tuple<short, double, double, short>>();
            foreach (var item in outOfStockColorants)
            {
                _wrapper.GetColorant(item, ref paintId, ref density, ref cost, ref isPaint);
                savedColorants[item] = Tuple.Create(paintId, density, cost, isPaint);
                _wrapper.SetColorant(item, paintId, density, 0, isPaint);
            }
            
            ApplyGMMathEngineSettings(ifsFilePath, baseSettings, fullCombinatorial);
            _wrapper.SetReflectances(targetReflectances);

            // BuildRecipeOut resolves each pigment name through the IFS file, so the names in
            // mistintRecipe must match colorants in it.
            var mistint = BuildRecipeOut(mistintReflectances, mistintRecipe, ifsFilePath, preFillAmount);
            _wrapper.SetMistintRecipe(mistint);


            // Example for the limit passed below: a prefill of 100 and pigments summing to 20 give
            // 120, which is 93.75 percent of a maxCorrectAmount of 128, so the engine gets 6.25. A
            // mistint heavier than maxCorrectAmount makes the value negative.
            var totalMistintFormulaWeight = preFillAmount + mistintRecipe.Sum(pig => pig.Amount);

            // We dynamically limit the amount of correction colorants we use by setting the optimization constraints
            // to be $X Oz of material - total formula weight.

            _wrapper.Correct( 100.0 - (totalMistintFormulaWeight / maxCorrectAmount) * 100);
            foreach (var saved in savedColorants)
            {
                _wrapper.SetColorant(saved.Key, saved.Value.Item1, saved.Value.Item2, saved.Value.Item3, saved.Value.Item4);
            }

            var recipes = _wrapper.GetResults();

            return recipes;
        }

        /// <summary>
        /// Packs a mistint into the engine's RecipeOut layout. The first row of the reflectances
        /// goes into dSynthesizedSpectralData, and the prefill becomes component 0 with pigment id
        /// 1. Each pigment follows with the id the IFS file gives its name, and every quantity is a
        /// percentage of the prefill plus the pigment total.
        /// </summary>
        private static RecipeOut BuildRecipeOut(double[,] mistintReflectances, IList<IPigmentQuantity> pigmentQuantities, string ifsFilePath, double preFillAmount)
        {
            RecipeOut mistintRecipeOut = RecipeOut.Create();
            var ifsParser = new IFSParser();

            // Only row 0 of mistintReflectances is read, and each copied value is paired with a
            // fixed 0.00001 thirty-one slots later.
            for (int j = 0; j < mistintReflectances.GetLength(1); j++)
            {
                mistintRecipeOut.dSynthesizedSpectralData[j] = mistintReflectances[0, j];
                mistintRecipeOut.dSynthesizedSpectralData[j + 31] = 0.00001;
            }

            var totalMistintFormulaWeight = preFillAmount + pigmentQuantities.Sum(pig => pig.Amount);
            
            mistintRecipeOut.nPigmentIDs[0] = 1;
            // Example: a prefill of 100 with pigments of 15 and 5 gives a total of 120, so
            // component 0 is 83.33 and the pigments are 12.5 and 4.17.
            mistintRecipeOut.dPigmentQty[0] = preFillAmount / (totalMistintFormulaWeight) * 100;
            for (int j = 0; j < pigmentQuantities.Count; j++)
            {
                mistintRecipeOut.nPigmentIDs[j + 1] = ifsParser.GetColorantIdForColorantName(ifsFilePath, pigmentQuantities[j].PigmentName);

                mistintRecipeOut.dPigmentQty[j + 1] = pigmentQuantities[j].Amount / (totalMistintFormulaWeight) * 100.0;
            }
            // The prefill counts as a component, so this is one more than the pigment list.
            mistintRecipeOut.nNumberOfComponents = pigmentQuantities.Count + 1;
            mistintRecipeOut.dThickness = 1;

            return mistintRecipeOut;
        }

        /// <summary>
        /// Loads the IFS file, then sets the illuminants from the settings and the base id with its
        /// minimum and maximum quantity; a failed load throws FormulationException before anything
        /// else is set.
        /// </summary>
        private void ApplyGMMathEngineSettings(string ifsFilePath, IBaseSettings baseSettings, Boolean fullCombinatorial )
        {
            if (!_wrapper.LoadIFSFile(ifsFilePath))
            {
                throw new FormulationException("Invalid or missing IFS file.");
            }

            _wrapper.SetCustomIlluminant(BuildIlluminantsArray(_settings.Illuminants));
            _wrapper.SetBase(baseSettings.BaseId, baseSettings.MinQuantity, baseSettings.MaxQuantity);
        }

        /// <summary>
        /// Builds the 3-by-93 illuminant matrix the engine takes: row i copies the first 93 entries
        /// of the table chosen for the i-th configured illuminant, and with fewer than three
        /// illuminants the remaining rows stay zero.
        /// </summary>
        private double[,] BuildIlluminantsArray(EIlluminantID[] illuminants)
        {
            var ret = new double[3, 93];

            for (int i = 0; i < illuminants.Length; i++)
            {
                var curIlluminant = SelectIlluminantTable(illuminants, i);
                for (int j = 0; j < 93; j++)
                {
                    ret[i, j] = curIlluminant[j];
                }    
            }

            return ret;
        }

        /// <summary>
        /// Maps an illuminant id to its table in Illuminants: D65 and A select the _10 tables,
        /// CWF_2 selects the CWF_2 table, and any other id throws FormulationException.
        /// </summary>
        private static double[] SelectIlluminantTable(EIlluminantID[] illuminants, int i)
        {
            double[] curIlluminant;
            switch (illuminants[i])
            {
                case EIlluminantID.ILLUMINANT_ID_D65:
                    curIlluminant = Illuminants.D65_10;
                    break;
                case EIlluminantID.ILLUMINANT_ID_CWF_2:
                    curIlluminant = Illuminants.CWF_2;
                    break;
                case EIlluminantID.ILLUMINANT_ID_A:
                    curIlluminant = Illuminants.A_10;
                    break;
                default:
                    throw new FormulationException("Invalid illuminant");
            }
            return curIlluminant;
        }

        /// <summary>
        /// Releases the native engine created in the constructor or by
        /// RecalculateDEsCorrectionFromFormula.
        /// </summary>
        public void Dispose()
        {
            _wrapper.DestroyGMMathEngine();
        }

        /// <summary>
        /// For each formulation result, this rounds the component amounts through the delimiters
        /// using the base's prefill, has the engine resynthesize the spectrum and stores a ColorLib
        /// DE against target. The array is then sorted in place by RecipeOut's default ordering.
        /// </summary>
        public void RecalculateDEsFormulation(double[,] target, RecipeOut[] recipes, Base903 baseSelection, IDelimiters delimiters)
        {
            // the Formulation GM engine does not include a prefill of volume in it's formula, so we need to add this so the amount shot round off is correct.
            for (int i = 0; i < recipes.Length; i++)
            {
                ShotRoundOffFormulation(recipes[i], baseSelection.PrefillOz, delimiters);
                // Synthesize takes the element by ref, so the engine's output lands in the array
                // slot that SetNewDE reads next.
                _wrapper.Synthesize(ref recipes[i]);
                recipes[i].dDE = SetNewDE(target, recipes[i]);
            }

            Array.Sort(recipes);
        }

        /// <summary>
        /// Recomputes DEs for corrections of a known formula. Each correction is rounded and merged
        /// with the original recipe into a complete formula, which is synthesized and scored. The
        /// DE is stored on the correction, the merged formula is discarded, and the corrections are
        /// sorted.
        /// </summary>
        public void RecalculateDEsCorrectionFromFormula(
            RecipeOut[] recipes,
            double[,] target,
            Base903 baseSelection,
            IDelimiters delimiters,
            IList<IPigmentQuantity> originalRecipe,
            string ifsFilepath, IBaseSettings baseSettings, Boolean fullCombinatorial)
        {
            // Starts from a fresh engine, dropping whatever earlier runs left in it, so the
            // settings are applied again before any Synthesize call.
            _wrapper.DestroyGMMathEngine();
            _wrapper.CreateGMMathEngine(_dllFilesPath);


            ApplyGMMathEngineSettings(ifsFilepath, baseSettings, fullCombinatorial);
            
            for (int i = 0; i < recipes.Length; i++)
            {
                // Rounding comes first, so BuildFinalFormula reads the rounded shares.
                ShotRoundOffCorrectionFromFormula(recipes[i], baseSelection, delimiters, originalRecipe);
                var finalFormula = BuildFinalFormula(originalRecipe, recipes[i], ifsFilepath, baseSelection);
                _wrapper.Synthesize(ref finalFormula);
                recipes[i].dDE = SetNewDE(target, finalFormula);
            }

            Array.Sort(recipes);
        }

        /// <summary>
        /// Merges a correction into a copy of the original recipe. Components from index 1 are
        /// converted from percent of MaxFormulationVolumeOz to ounces and added to the pigment of
        /// the same name, or appended if that pigment is absent. The result is rebuilt with the
        /// base's prefill and takes the correction's DE.
        /// </summary>
        private static RecipeOut BuildFinalFormula(IList<IPigmentQuantity> originalRecipe, RecipeOut correction, string ifsFilepath, Base903 baseSelection)
        {
            var parser = new IFSParser();
            var combinedRecipe = originalRecipe.Select(pq => pq.Clone() as IPigmentQuantity).ToList();

            // startint at 1 to skip the prefill, which is at index 0
            for (int i = 1; i < correction.nPigmentIDs.Length; i++)
            {
                // A pigment id of 0 ends the used components. For the ounce conversion below, a
                // share of 2.5 with MaxFormulationVolumeOz 128 becomes 3.2 oz.
                if (correction.nPigmentIDs[i] == 0) break;

                // work through each other pigment component
                double oz = correction.dPigmentQty[i] / 100.0 * baseSelection.MaxFormulationVolumeOz;
                string pigName = parser.GetNameForColorantId(ifsFilepath, correction.nPigmentIDs[i]);

                // Matching is by exact pigment name, and only the first match receives the added
                // ounces.
                IPigmentQuantity PigQ = combinedRecipe.FirstOrDefault(pig => pig.PigmentName == pigName);
                if (PigQ != null)
                {
                    double amt = PigQ.Amount;
                    PigQ.Amount = amt + oz;

                }
                else
                {
                    combinedRecipe.Add(new PigmentQuantity() { PigmentName = pigName, Amount = oz });
                }
            }

            // Zero reflectances fill the spectral slots, so the caller depends on Synthesize for
            // this formula's spectrum.
            RecipeOut combinedRecipeOut = BuildRecipeOut(new double[2, 31], combinedRecipe, ifsFilepath, baseSelection.PrefillOz);

            combinedRecipeOut.dDE = correction.dDE;

            return combinedRecipeOut;
        }

        /// <summary>
        /// Rounds correction results whose shares are percentages of MaxFormulationVolumeOz. The
        /// total is the ounces those shares add up to plus one full MaxFormulationVolumeOz.
        /// Components 1 through 9 are rounded in ounces and re-expressed as percentages of that
        /// total, while component 0 keeps its share and gets id 1000.
        /// </summary>
        public void ShotRoundOffCorrectionFromReflectance(IEnumerable<RecipeOut> recipes, Base903 baseSelection, IDelimiters delimiters)
        {
            // the Correction GM engine does include a prefill of volume in it's formula.  We need to remove this before running the shot round off.
            foreach (var recipe in recipes)
            {
                // Example: with MaxFormulationVolumeOz 128 and shares summing to 10, the total is
                // 12.8 + 128 = 140.8 oz; a share of 5 is 6.4 oz and, if rounding keeps it, becomes
                // about 4.55 percent.
                double totalVolumeOz = recipe.dPigmentQty.Sum() / 100 * baseSelection.MaxFormulationVolumeOz;
                totalVolumeOz += baseSelection.MaxFormulationVolumeOz;

                // The fixed range 1 to 9 needs at least ten entries in dPigmentQty, and empty
                // components are rounded too.
                for (int i = 1; i < 10; i++)
                {
                    double oz = (recipe.dPigmentQty[i] / 100 * baseSelection.MaxFormulationVolumeOz);
                    recipe.dPigmentQty[i] = GetNewAmount(delimiters, oz) / totalVolumeOz * 100;
                }
                recipe.nPigmentIDs[0] = 1000;
            }
        }

        /// <summary>
        /// Rounds formulation results in which component 0 is the prefill's share. The total volume
        /// is recovered as prefill * 100 / share, and each later component is turned into ounces of
        /// that total, rounded and turned back into a share. The loop stops at index 10 or at the
        /// first component of 0.000001 or less.
        /// </summary>
        private static void ShotRoundOffFormulation(RecipeOut recipe, double prefill, IDelimiters delimiters)
        {
            // the Formulation GM engine does not include a prefill of volume in it's formula, so we need to add this so the shot round off is correct.
            for (int i = 1; i < 10 && recipe.dPigmentQty[i] > .000001; i++)
            {
                // Example: a prefill of 100 with a share of 80 puts 125 in prefillPercentage, so a
                // component share of 4 is 5 oz, which after rounding is divided by 125 again.
                double prefillPercentage = prefill * 100 / recipe.dPigmentQty[0];

                // Normalize the prefill percentage to remove the prefill.
                double oz = recipe.dPigmentQty[i] / 100 * prefillPercentage;

                recipe.dPigmentQty[i] = GetNewAmount(delimiters, oz) / prefillPercentage * 100;
            }
        }

        /// <summary>
        /// Rounds corrections of a known formula. The total is the base prefill plus the original
        /// recipe's ounces, and component 0 is reset to the prefill's share of it. Components 1 to
        /// 9 are converted to ounces through MaxFormulationVolumeOz, rounded and re-expressed as
        /// shares of that total.
        /// </summary>
        private static void ShotRoundOffCorrectionFromFormula(RecipeOut recipe, Base903 baseSelection, IDelimiters delimiters, IEnumerable<IPigmentQuantity> originalRecipe)
        {
            // Example: a prefill of 100 and an original recipe of 20 oz give 120, so component 0
            // becomes 83.33; a share of 2.5 with MaxFormulationVolumeOz 128 is 3.2 oz, which
            // unrounded is 2.67 percent of 120.
            double totalVolumeOz = baseSelection.PrefillOz + originalRecipe.Sum(pig => pig.Amount);

            // Prefill is stored as the first pigment.
            recipe.dPigmentQty[0] = baseSelection.PrefillOz / totalVolumeOz * 100;

            for (int i = 1; i < 10; i++)
            {
                double oz = recipe.dPigmentQty[i] / 100 * baseSelection.MaxFormulationVolumeOz;
                recipe.dPigmentQty[i] = GetNewAmount(delimiters, oz) / totalVolumeOz * 100;
            }
        }

        /// <summary>
        /// Computes DE between row 0 of target and the first 31 synthesized values, both scaled by
        /// 100, using ColorLib under the first configured illuminant; target needs at least 31
        /// columns.
        /// </summary>
        private double SetNewDE(double[,] target, RecipeOut recipe)
        {
            double[] rt = new double[31];
            double[] rl = new double[31];
            for (int i = 0; i < 31; i++)
            {
                rt[i] = target[0, i] * 100;
                rl[i] = recipe.dSynthesizedSpectralData[i] * 100;
            }

            // Because the precision of GM de cannot be trusted, we re-calculate the DE using ColorLib
            double de2 = _colorLib.CalculateDE(rt, rl, ConvertToColorLibIllumObs(_settings.Illuminants[0]));
            return de2;
        }

        /// <summary>
        /// Converts an ounce amount to parts with the delimiters and back to volume; the amount
        /// left after that round trip is the rounded value the shot round-off methods use.
        /// </summary>
        private static double GetNewAmount(IDelimiters delimiters, double amount)
        {
            var pq = new PigmentQuantity() { Amount = amount, Delimiters = delimiters};

            pq.GetPartsFromVolume(delimiters);
            pq.GetVolumeFromParts();

            return pq.Amount;
        }

        /// <summary>
        /// Maps the engine's illuminant id to ColorLib's illuminant and observer pair: D65, CWF_2
        /// and A give D65_2, CWF_2 and A_2, and any other id throws ApplicationException naming the
        /// id.
        /// </summary>
        public static EIllumObs ConvertToColorLibIllumObs(EIlluminantID illum)
        {
            switch (illum)
            {
                case EIlluminantID.ILLUMINANT_ID_D65:
                    return EIllumObs.D65_2;
                case EIlluminantID.ILLUMINANT_ID_CWF_2:
                    return EIllumObs.CWF_2;
                case EIlluminantID.ILLUMINANT_ID_A:
                    return EIllumObs.A_2;
                default:
                    throw new ApplicationException("Invalid illuminant: " + illum);
            }
        }
    }
}
