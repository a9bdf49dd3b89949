/*
 * Reorders formulation results by the colorant combinations that the colorant-combinations
 * database marks as "no" or "avoid" for a base. Bases for the current colorant file are paired
 * with their assignments. Each result's cans then get a cloned assignment entry carrying the can's
 * pigment names. Each entry is checked against the no and avoid combination tables for its
 * assignment. Flagged results get a popup message and category and are moved to the end: unflagged
 * first, then avoid, then no.
 */
using System.Collections.Generic;
using System.Linq;
using SoldaTix;
using SoldaTix.Formulation;

namespace WombatLegacy.Formulation
{
    public class ColorCombinationsSorter
    {
        private readonly ColorantCombinationsFactory _colorantCombinationsFactory;

        public ColorCombinationsSorter()
        {
            _colorantCombinationsFactory = new ColorantCombinationsFactory();
        }

        /// <summary>
        /// Mutates the caller's results list: every flagged result is removed from it, and the
        /// returned list is a new list holding all results in their sorted order.
        /// </summary>
        public virtual List<FormulationResult> SortFormulationResults(string databasePath, string colorantFile, List<FormulationResult> results)
        {
            var colorantCombinations = _colorantCombinationsFactory.GetColorantCombinations(databasePath);
            // Keeps the colorant file name up to its first '.', so "ABC.CLR" gives "ABC". A name
            // with no '.' makes IndexOf return -1, and Substring then throws
            // ArgumentOutOfRangeException.
            var colorantFileStr = colorantFile.Substring(0, colorantFile.IndexOf(".", System.StringComparison.InvariantCulture));
            var baseAssignments = colorantCombinations.GetBaseAssignments();
            var availableBases = colorantCombinations.GetAvailableBases();
            // counter1 tracks the position in availableBases so the base at position i is paired
            // with the assignment at position i. This relies on both sequences being in the same
            // order; ElementAt throws if baseAssignments is shorter.
            int counter1 = 0;
            var baseToAssignments = new List<BaseToAssignment>();
            foreach (var baseProductType in availableBases)
            {
                // Entries are split as "base-resin|productType". Example: "White-ABC|Interior"
                // gives productType "Interior", baseNameStr "White-ABC" and resinStr "ABC". Only
                // bases whose resin equals the colorant file stem are kept.
                var productTypeIndex = baseProductType.LastIndexOf("|", System.StringComparison.InvariantCulture) + 1;
                var productType = baseProductType.Substring(productTypeIndex);
                var baseNameStr = baseProductType.Substring(0, productTypeIndex - 1);
                var resinIndex = baseNameStr.LastIndexOf("-", System.StringComparison.InvariantCulture) + 1;
                var resinStr = baseNameStr.Substring(resinIndex);
                if (resinStr.Equals(colorantFileStr))
                {
                    var baseToAssignment = baseAssignments.ElementAt(counter1);
                    var bta = new BaseToAssignment(productType, baseToAssignment, colorantFileStr);
                    baseToAssignments.Add(bta);
                }
                counter1++;
            }

            var finalBaseToAssignments = new Dictionary<string, List<BaseToAssignment>>();
            List<BaseToAssignment> canBtaList = null;
            // Result IDs must be unique, because Dictionary.Add throws on a duplicate. A result
            // with no cans adds an empty list.
            foreach (var t in results)
            {
                // One list for each result keeps the entries of all its cans.
                canBtaList = new List<BaseToAssignment>();
                foreach (var can in t.FormulaCanResults)
                {
                    var baseName = can.FormulaBase.Name;
                    // add pigments in result to list of BTA's
                    foreach (var baseToAssignment in baseToAssignments)
                    {
                        List<string> pigmentNames = new List<string>();
                        if (baseToAssignment.GetColorantFileStr().Equals(colorantFileStr) && baseToAssignment.GetBaseValue().Equals(baseName))
                        {
                            pigmentNames.AddRange(can.GetPigmentList().Select(pigmentQty => pigmentQty.PigmentName));
                        }
                        // Every base entry is cloned for every can, so canBtaList holds cans times
                        // entries items. Entries whose base does not match the can keep an empty
                        // pigment list, so they can never match a combination.
                        BaseToAssignment newBta = (BaseToAssignment)baseToAssignment.Clone();
                        newBta.SetPigmentNames(pigmentNames);
                        newBta.SetFormulationResult(t);
                        canBtaList.Add(newBta);
                    }
                }
                finalBaseToAssignments.Add(t.ID, canBtaList);
            }

            var noBleachResults = new List<FormulationResult>();
            var avoidBleachResults = new List<FormulationResult>();

            var noColorantCombinations = colorantCombinations.GetNoColorantCombinations();
            var avoidColorantCombinations = colorantCombinations.GetAvoidColorantCombinations();

            foreach (var pair in finalBaseToAssignments)
            {
                var btaList = pair.Value;
                foreach (var bta in btaList)
                {
                    // Do No checks
                    if (noColorantCombinations.ContainsKey(bta.GetAssignmentValue()))
                    {
                        // Each table entry's Value is a list of colorant names; the combination
                        // matches only when the can's pigments contain all of them.
                        var baseStrKey = noColorantCombinations[bta.GetAssignmentValue()];
                        foreach (var keyEntry in baseStrKey)
                        {
                            var keyValue = keyEntry.Value;
                            var pigmentNames = bta.GetPigmentNames();
                            bool found1 = false;
                            // found1 ends true only if every name is present. Example: names [Red,
                            // Black] against pigments [Red, Black, White] matches, while pigments
                            // [Red] break at Black. An empty name list leaves found1 false.
                            foreach (var colStr in keyValue)
                            {
                                if (pigmentNames.Contains(colStr))
                                {
                                    found1 = true;
                                }
                                else
                                {
                                    found1 = false;
                                    break;
                                }
                            }
                            // SortCategory is set only when the message is displayed; otherwise
                            // only the message is cleared. The same result can be added several
                            // times, because several cans or entries may match; the merge at the
                            // end drops the repeats.
                            if (found1)
                            {
                                if (colorantCombinations.GetDisplayNoMessage())
                                {
                                    bta.GetFormulationResult().PopupMessage = colorantCombinations.GetNoMessage();
                                    bta.GetFormulationResult().SortCategory = EFormulaColorantCombinationCategory.NoPigment;
                                }
                                else
                                {
                                    bta.GetFormulationResult().PopupMessage = "";
                                }
                                noBleachResults.Add(bta.GetFormulationResult());
                                // List.Remove drops the first occurrence and does nothing if the
                                // result was already removed by an earlier match.
                                results.Remove(bta.GetFormulationResult());
                            }
                        }
                    }
                    // Do avoid checks
                    if (avoidColorantCombinations.ContainsKey(bta.GetAssignmentValue()))
                    {
                        var baseStrKey = avoidColorantCombinations[bta.GetAssignmentValue()];
                        foreach (var keyEntry in baseStrKey)
                        {
                            var keyValue = keyEntry.Value;
                            var pigmentNames = bta.GetPigmentNames();
                            bool found1 = false;
                            foreach (var colStr in keyValue)
                            {
                                // A result already in the no list is not flagged as avoid. A
                                // result flagged as avoid by an earlier entry can still be flagged
                                // as no by a later one.
                                if (pigmentNames.Contains(colStr) && !noBleachResults.Contains(bta.GetFormulationResult()))
                                {
                                    found1 = true;
                                }
                                else
                                {
                                    found1 = false;
                                    break;
                                }
                            }
                            if (found1)
                            {
                                if (colorantCombinations.GetDisplayAvoidMessage())
                                {
                                    bta.GetFormulationResult().PopupMessage = colorantCombinations.GetAvoidMessage();
                                    bta.GetFormulationResult().SortCategory = EFormulaColorantCombinationCategory.AvoidUsing;
                                }
                                else
                                {
                                    bta.GetFormulationResult().PopupMessage = "";
                                }
                                avoidBleachResults.Add(bta.GetFormulationResult());
                                results.Remove(bta.GetFormulationResult());
                            }
                        }
                    }
                }
            }
            
            // The merge keeps the first occurrence of each result. Unflagged results keep their
            // input order, and a result found in both lists lands in the avoid group, because that
            // group is appended first.
            var finalResults = new List<FormulationResult>();
            foreach (var formulationResult in results.Where(formulationResult => !finalResults.Contains(formulationResult)))
            {
                finalResults.Add(formulationResult);
            }
            foreach (var formulationResult in avoidBleachResults.Where(formulationResult => !finalResults.Contains(formulationResult)))
            {
                finalResults.Add(formulationResult);
            }
            foreach (var formulationResult in noBleachResults.Where(formulationResult => !finalResults.Contains(formulationResult)))
            {
                finalResults.Add(formulationResult);
            }
            return finalResults;
        }
    }
}
