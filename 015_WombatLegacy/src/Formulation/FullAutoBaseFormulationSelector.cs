/*
 * Chooses one base's formulation results from a list holding one result list per candidate base.
 * An empty or null input is logged and raised as an ApplicationException with the localized
 * "cannot be generated" text. Otherwise the lists are reduced pairwise from left to right. An
 * empty list loses. Only each list's first entry is compared: the lower SortCategory wins, and on
 * a tie the lower MatchRating wins, with an exact tie keeping the earlier list.
 */
using System;
using System.Collections.Generic;
using SoldaTix.Formulation;
using log4net;
using WombatLegacy.Properties;

namespace WombatLegacy.Formulation
{
    public class FullAutoBaseFormulationSelector
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(FullAutoBaseFormulationSelector));

        public virtual List<FormulationResult> SelectBestFormulationResults(
            List<List<FormulationResult>> results)
        {
            if (results == null || results.Count == 0)
            {
                Log.Error("Full Auto Base Select failed for all available bases, returning error to user.");
                throw new ApplicationException(Strings.FormulaCannotBeGenerated);
            }

            Log.Info(string.Format("Full Auto Base Select Formulation returned results for {0} Bases.", results.Count));

            if(results.Count == 1)
            {
                return results[0];
            }

            List<FormulationResult> bestFormulationResults = results[0];

            for(int i = 1; i < results.Count; i++)
            {
                // The running winner is compared with each next base in turn, so for three bases
                // the result is best(best(0, 1), 2).
                bestFormulationResults = GetBestFormulationResults(bestFormulationResults, results[i]);
            }

            return bestFormulationResults;
        }

        private static List<FormulationResult> GetBestFormulationResults(List<FormulationResult> results1, List<FormulationResult> results2)
        {
            if (results2.Count < 1)
            {
                return results1;
            }

            if (results1.Count < 1)
            {
                return results2;
            }

            //if their sort category is different return the one with the better category
            if (results1[0].SortCategory != results2[0].SortCategory)
            {
                return GetResultsWithBestSortCategory(results1, results2);
            }

            return GetResultsWithBestDeltaE(results1, results2);
        }

        private static List<FormulationResult> GetResultsWithBestSortCategory(
            List<FormulationResult> results1,
            List<FormulationResult> results2)
        {
            // A lower SortCategory value ranks better.
            return results1[0].SortCategory > results2[0].SortCategory ? results2 : results1;
        }

        private static List<FormulationResult> GetResultsWithBestDeltaE(
            List<FormulationResult> results1,
            List<FormulationResult> results2)
        {
            // The <= means an equal MatchRating keeps results1, the earlier winner.
            return results1[0].MatchRating <= results2[0].MatchRating ? results1 : results2;
        }
    }
}
