/*
 * Tests two sorting steps in formulation. ColorCombinationsSorter reads combinations.xml from a
 * database folder and moves results whose cans use avoided or forbidden colorant mixes to the end,
 * setting popup messages and categories only for the switched-on rules.
 * FullAutoBaseFormulationSelector picks one list of results from several bases, preferring the
 * better combination category and then the lower rating. Results are built by a helper with a
 * single gallon can.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ColorLibWrapper.ColorSpace;
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.Formulation;
using SoldaTix.Paint;
using WombatLegacy.Formulation;
using Xunit;

namespace Tests.WombatLegacy
{
    public class FormulationSortingTests
    {
        /// <summary>
        /// The same rating is used for every numeric score, and the result gets one gallon can of
        /// the named base holding the listed pigments.
        /// </summary>
        private static FormulationResult Result(string id, double rating, string baseName, params string[] pigments)
        {
            var result = new FormulationResult(id, rating, rating, rating, rating, new Lab(50, 0, 0), 0, rating, EMatchriteIlluminant.Daylight);
            result.AddFormulaCanResult(new FormulaCanResult(true, new CanSize("Gallon", "Gallon", 128, 1), new Base(baseName, baseName, 1), "", 1, 128,
                pigments.Select(p => (IPigmentQuantity)new PigmentQuantity { PigmentName = p }).ToList()));
            return result;
        }

        [Fact]
        public void CombinationsXmlMovesAvoidedAndForbiddenMixesToTheEnd()
        {
            using (var folder = new TempFolder())
            {
                // Only GroupA has rules: avoid the pair B1 with Y3, and forbid R2. The test
                // expects them to apply to the DEEP base of colorant file ABC only, since the
                // PASTEL result with R2 is not moved. The avoid rule is switched on and the forbid
                // rule is off.
                folder.Write("combinations.xml",
                    "<Root><Tables><TableSerializationData><Name>GroupA</Name><Database>" +
                    "<AvoidFormulas><ArrayOfString><string>B1</string><string>Y3</string></ArrayOfString></AvoidFormulas>" +
                    "<NoFormulas><ArrayOfString><string>R2</string></ArrayOfString></NoFormulas>" +
                    "</Database></TableSerializationData></Tables>" +
                    "<BaseAssignments><string>GroupA</string><string>GroupB</string></BaseAssignments>" +
                    "<AvailableBases><string>Int Flat-ABC|DEEP</string><string>Int Flat-ABC|PASTEL</string></AvailableBases>" +
                    "<Messages><AvoidMessage>Better not</AvoidMessage><NoMessage>Not allowed</NoMessage><AvoidActive>true</AvoidActive><NoActive>false</NoActive></Messages></Root>");
                var forbidden = Result("3", 0.2, "DEEP", "R2", "B1");
                var avoided = Result("2", 0.5, "DEEP", "B1", "Y3");
                var plain = Result("1", 1.0, "DEEP", "B1");
                // Holds forbidden R2 but on the PASTEL base, so it stays among the unflagged
                // results.
                var otherBase = Result("4", 0.1, "PASTEL", "R2");
                // A result with no cans, and one whose first can holds the forbidden mix.
                var noCans = new FormulationResult("6", 0.4, 0.4, 0.4, 0.4, new Lab(50, 0, 0), 0, 0.4, EMatchriteIlluminant.Daylight);
                var twoCans = Result("5", 0.3, "DEEP", "R2", "B1");
                // The second can comes from a fresh result, so twoCans ends up with two cans: R2
                // with B1 first, then B1 alone.
                twoCans.AddFormulaCanResult(Result("5", 0.3, "DEEP", "B1").FormulaCanResults.Single());

                var sorted = new ColorCombinationsSorter().SortFormulationResults(folder.Path, "ABC.XC",
                    new List<FormulationResult> { noCans, forbidden, avoided, plain, otherBase, twoCans });

                // Input order is 6, 3, 2, 1, 4, 5. The unflagged results keep their relative order
                // (6, 1, 4) regardless of rating. The avoided result 2 follows, then the forbidden
                // 3 and 5 in input order.
                Assert.Equal(new[] { "6", "1", "4", "2", "3", "5" }, sorted.Select(r => r.ID).ToArray());
                Assert.Equal("Better not", avoided.PopupMessage);
                Assert.Equal(EFormulaColorantCombinationCategory.AvoidUsing, avoided.SortCategory);
                // The "no" message is switched off: no message, category unchanged.
                Assert.Equal("", forbidden.PopupMessage);
                Assert.Equal(EFormulaColorantCombinationCategory.Traditional, forbidden.SortCategory);

                // Another colorant file and a database without combinations.xml leave the order.
                var unsorted = new List<FormulationResult> { forbidden, avoided };
                // A colorant file other than ABC leaves the input order, 3 before 2, untouched.
                Assert.Equal(new[] { "3", "2" }, new ColorCombinationsSorter().SortFormulationResults(folder.Path, "DEF.XC", unsorted).Select(r => r.ID).ToArray());
                using (var empty = new TempFolder())
                {
                    // Without combinations.xml the same list also comes back in its input order.
                    Assert.Equal(new[] { "3", "2" }, new ColorCombinationsSorter().SortFormulationResults(empty.Path, "ABC.XC", unsorted).Select(r => r.ID).ToArray());
                }
            }
        }

        [Fact]
        public void FullAutoBaseSelectionKeepsTheBestCategoryThenTheBestMatch()
        {
            var selector = new FullAutoBaseFormulationSelector();
            var avoided = new List<FormulationResult> { Result("a", 0.3, "DEEP") };
            avoided[0].SortCategory = EFormulaColorantCombinationCategory.AvoidUsing;
            var forbidden = new List<FormulationResult> { Result("n", 0.1, "PASTEL") };
            forbidden[0].SortCategory = EFormulaColorantCombinationCategory.NoPigment;
            var close = new List<FormulationResult> { Result("c", 0.4, "WHITE") };
            var closer = new List<FormulationResult> { Result("d", 0.2, "TINT") };

            // AvoidUsing beats NoPigment even though the forbidden result has the lower rating,
            // 0.1 against 0.3.
            Assert.Same(avoided, selector.SelectBestFormulationResults(new List<List<FormulationResult>> { forbidden, avoided }));
            // The default category of "close" beats AvoidUsing despite its higher rating, and the
            // empty list is passed over.
            Assert.Same(close, selector.SelectBestFormulationResults(new List<List<FormulationResult>> { avoided, close, new List<FormulationResult>() }));
            // With equal categories the lower rating, 0.2, wins. Assert.Same checks that the
            // original list instance is returned.
            Assert.Same(closer, selector.SelectBestFormulationResults(new List<List<FormulationResult>> { close, closer }));
            Assert.Same(forbidden, selector.SelectBestFormulationResults(new List<List<FormulationResult>> { forbidden }));
            // With no lists at all there is nothing to choose, and an ApplicationException is
            // expected.
            Assert.Throws<ApplicationException>(() => selector.SelectBestFormulationResults(new List<List<FormulationResult>>()));
        }
    }
}
