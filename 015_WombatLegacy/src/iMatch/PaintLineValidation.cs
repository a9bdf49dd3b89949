/*
 * Prunes a paint line and its IFS files before conversion by running a fixed sequence of discard
 * passes over colorants, recipes, colors and IFS files, logging warnings as items are dropped.
 * ValidatePaintLine copies the caller's ref counters into two fields, the passes mutate the shared
 * paint line and IFS list in place and bump those fields, and the totals are copied back at the
 * end. Pass order matters: recipe-level passes run before DiscardColorsWithNoRecipes so it can
 * drop colors they emptied. The last step, the delimiter check, throws instead of discarding. A
 * static helper separately removes converter data items that repeat a color name and product.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ColorLibWrapper.ColorSpace;
using SoldaTix;
using SoldaTix.Utility;
using WombatLegacy.Cxf3;
using WombatLegacy.Crf;

namespace WombatLegacy.iMatch {
    public class PaintLineValidation {
        private readonly Cxf3PaintLine _paintLine;
        private readonly List<IIFSFile> _ifsFiles;
        private readonly EGeometry _geometry;
        private readonly IConversionLogger _conversionLogger;
        /// <summary>
        /// Running totals seeded from and written back to ValidatePaintLine's ref arguments; most
        /// passes increment _recordsDiscarded, while only DiscardRecipesWithLongBaseNames touches
        /// _basesDiscarded.
        /// </summary>
        private int _recordsDiscarded, _basesDiscarded;

        /// <summary>
        /// Sets only the IFS list and logger; _paintLine and _geometry stay at their defaults, so
        /// on this instance only members that use just the IFS list and logger can work.
        /// </summary>
        public PaintLineValidation(List<IIFSFile> ifsFiles, IConversionLogger conversionLogger) {
            _ifsFiles = ifsFiles;
            _conversionLogger = conversionLogger;
        }

        /// <summary>
        /// Only paintLine and conversionLogger are null-checked; ifsFiles and geometry are stored
        /// as given.
        /// </summary>
        public PaintLineValidation(Cxf3PaintLine paintLine, List<IIFSFile> ifsFiles, EGeometry geometry, IConversionLogger conversionLogger) {
            if(null == paintLine)
                throw new ArgumentNullException("paintLine");
            if(null == conversionLogger)
                throw new ArgumentNullException("conversionLogger");

            _paintLine = paintLine;
            _ifsFiles = ifsFiles;
            _geometry = geometry;
            _conversionLogger = conversionLogger;
        }

        /// <summary>
        /// Returns true when at least one color item survives all passes; the ref counters come
        /// back increased by whatever the passes discarded.
        /// </summary>
        public bool ValidatePaintLine(ref int recordsDiscarded, ref int basesDiscarded) {
            _recordsDiscarded = recordsDiscarded;
            _basesDiscarded = basesDiscarded;

            // Zero-volume colorants are removed first, so later checks that read Colorants[0] as
            // the base see only colorants with a nonzero volume.
            DiscardZeroAmountColorants();
            DiscardMultipleRecipesWithSameProduct();
            DiscardRecipesWithDuplicateBases();
            DiscardRecipesWithLongBaseNames();
            DiscardColorsWithNoRecipes();
            DiscardColorsWithLongNames();
            DiscardIFSFilesWithLongProductNames();
            DiscardIFSFilesWithEmptyProductNames();
            DiscardMismatchedGeometries();
            CheckForBlankDelimiterNames();

            recordsDiscarded = _recordsDiscarded;
            basesDiscarded = _basesDiscarded;
            return _paintLine.Cxf3ColorItems.Count > 0;
        }

        /// <summary>
        /// Throws ApplicationException, after logging, on the first IFS file with a blank title for
        /// a unit level in use. The major level counts as used above 0, but minor and subminor only
        /// above 1. When minor or subminor is 1 or less, its value is forced to "0" instead.
        /// Example: MinorVal 1 with MinorTitle "" does not throw and sets MinorValue to "0". Titles
        /// are compared only against "", so a null title does not throw.
        /// </summary>
        private void CheckForBlankDelimiterNames() {
            foreach(IIFSFile file in _ifsFiles) {
                FormulaDisplaySettings delimiters = file.GetDelimiters();
                if(delimiters.MajorVal > 0 && delimiters.MajorTitle == "") {
                    _conversionLogger.LogError("Major units title is blank");
                    throw new ApplicationException("Major units title is blank");
                }
                if(delimiters.MinorVal > 1) {
                    if(delimiters.MinorTitle == "") {
                        _conversionLogger.LogError("Minor units title is blank");
                        throw new ApplicationException("Minor units title is blank");
                    }
                } else {
                    delimiters.MinorValue = "0";
                }
                if(delimiters.SubMinorVal > 1) {
                    if(delimiters.SubMinorTitle == "") {
                        _conversionLogger.LogError("Subminor units title is blank");
                        throw new ApplicationException("SubMinor units title is blank");
                    }
                } else {
                    delimiters.SubMinorValue = "0";
                }
            }
        }

        /// <summary>
        /// Walks colorants from the end so RemoveAt never shifts an index still to be visited;
        /// these removals are logged but not counted.
        /// </summary>
        public void DiscardZeroAmountColorants() {
            foreach(Cxf3ColorItem colorItem in _paintLine.Cxf3ColorItems) {
                foreach(Cxf3Recipe recipe in colorItem.Cxf3Recipes) {
                    for(int j = recipe.Colorants.Count - 1; j >= 0; j--) {
                        if(recipe.Colorants[j].PercentVolume == 0) {
                            string message = String.Format("Discarded colorant because of zero value - Name:{0}, ID:{1}", recipe.Colorants[j].Name, recipe.Colorants[j].Id);
                            _conversionLogger.LogWarning(message);
                            recipe.Colorants.RemoveAt(j);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each recipe, compares it with every later recipe of the same color and removes later
        /// ones with the same name, base colorant name and base volume, keeping the earliest. The
        /// inner loop runs backward so removals don't disturb indexes still to be checked. Every
        /// compared recipe needs at least one colorant, since Colorants[0] is read without a check.
        /// Example: [R(W,50), S(W,40), R(W,50)] leaves [R(W,50), S(W,40)].
        /// </summary>
        public void DiscardRecipesWithDuplicateBases() {
            foreach(Cxf3ColorItem colorItem in _paintLine.Cxf3ColorItems) {
                List<Cxf3Recipe> cxf3Recipes = colorItem.Cxf3Recipes;
                for(int index = 0; index < cxf3Recipes.Count; index++) {
                    for(int i = colorItem.Cxf3Recipes.Count - 1; i > index; i--) {
                        if(cxf3Recipes[index].Name == cxf3Recipes[i].Name &&
                                cxf3Recipes[index].Colorants[0].Name == cxf3Recipes[i].Colorants[0].Name &&
                                cxf3Recipes[index].Colorants[0].PercentVolume == cxf3Recipes[i].Colorants[0].PercentVolume) {
                            string message = String.Format("Discarded formula with duplicate base - Formula name:{0}, Base colorant name:{1}, Base colorant value:{2}",
                                                           cxf3Recipes[i].Name, cxf3Recipes[i].Colorants[0].Name, cxf3Recipes[i].Colorants[0].PercentVolume);
                            _conversionLogger.LogWarning(message);
                            _recordsDiscarded++;
                            cxf3Recipes.RemoveAt(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reduces each color to one recipe per product name. A product seen once keeps its recipe
        /// unmarked; otherwise FindBestRecipeForColor picks one and flags every recipe of that
        /// product AlreadyUsedForProduct, so the lazily evaluated Where skips the rest. Picks go
        /// into a new list because the source is still being enumerated, then replace the old
        /// contents. Example: [A(P), B(P, approved), C(Q)] becomes [B, C].
        /// </summary>
        public void DiscardMultipleRecipesWithSameProduct() {
            foreach(Cxf3ColorItem colorItem in _paintLine.Cxf3ColorItems) {
                List<Cxf3Recipe> bestCxf3Recipes = new List<Cxf3Recipe>();
                foreach(Cxf3Recipe recipe in colorItem.Cxf3Recipes.Where(recipe => !recipe.AlreadyUsedForProduct)) {
                    bestCxf3Recipes.Add(IsProductUnique(recipe, colorItem.Cxf3Recipes) ? recipe : FindBestRecipeForColor(recipe, colorItem.Cxf3Recipes, colorItem));
                }
                colorItem.Cxf3Recipes.Clear();
                colorItem.Cxf3Recipes.AddRange(bestCxf3Recipes);
            }
        }

        /// <summary>
        /// Visits every recipe with the same product name. When any recipe of the color is approved
        /// ("1"), the first approved one for the product wins; when none is, the first one for the
        /// product wins. Every other recipe of that product is logged and counted as discarded.
        /// Each visited recipe is flagged as used so the caller does not pick for this product
        /// again.
        /// </summary>
        private Cxf3Recipe FindBestRecipeForColor(Cxf3Recipe recipe, IList<Cxf3Recipe> cxf3Recipes, Cxf3ColorItem colorItem) {
            if(cxf3Recipes.Count() == 1) {
                return recipe;
            }

            Cxf3Recipe bestRecipe = recipe;
            bool hasApprovedRecipe = cxf3Recipes.Any(r => r.Approved == "1");
            bool foundBestRecipe = false;
            foreach(Cxf3Recipe r in cxf3Recipes.Where(r => r.ProductName == recipe.ProductName)) {
                if(hasApprovedRecipe && !foundBestRecipe && r.Approved == "1") {
                    bestRecipe = r;
                    foundBestRecipe = true;
                } else if(!hasApprovedRecipe && !foundBestRecipe) {
                    bestRecipe = r;
                    foundBestRecipe = true;
                } else {
                    string msg = String.Format("Discarded redundant formula - Name:{0}, Standard Name:{1}, Id:{2}, Product:{3}, Approved:{4}", 
                                               r.Name, colorItem.ColorName, colorItem.ObjectId, r.ProductName, r.Approved);
                    _conversionLogger.LogWarning(msg);
                    _recordsDiscarded++;
                }
                r.AlreadyUsedForProduct = true;
            }
            return bestRecipe;
        }

        /// <summary>
        /// True when exactly one recipe in the list has this recipe's product name, counting the
        /// recipe itself.
        /// </summary>
        private bool IsProductUnique(Cxf3Recipe recipe, IEnumerable<Cxf3Recipe> cxf3Recipes) {
            return cxf3Recipes.Count(r => r.ProductName == recipe.ProductName) == 1;
        }

        /// <summary>
        /// For each color specification whose geometry differs from the selected one, handles each
        /// color in two ways. If all of its recipes use that specification, the whole color is
        /// removed and counted once. Otherwise only the matching recipes are removed, each counted.
        /// A color with no recipes matches 0 == 0 and is removed.
        /// </summary>
        public void DiscardMismatchedGeometries() {
            foreach(string colorSpecID in _paintLine.GetCxf3ColorSpecificationIds()) {
                Cxf3ColorSpecification cxf3ColorSpec = _paintLine.GetCxf3ColorSpecification(colorSpecID);
                if(cxf3ColorSpec.Geometry != _geometry) {
	            string message = String.Format("Geometry mismatch for color spec Id='{0}'! Selected geomety: {1}, CXF geometry: {2}. Discarding recipes for this color spec.",
                                                   colorSpecID, _geometry, cxf3ColorSpec.Geometry);
                    _conversionLogger.LogWarning(message);

                    // Iterates a snapshot because colors are removed from the live list inside the
                    // loop.
                    var colorItemsToProcess = new List<Cxf3ColorItem>(_paintLine.Cxf3ColorItems);
                    foreach(Cxf3ColorItem colorItem in colorItemsToProcess) {
                        List<Cxf3Recipe> recipesMatchingColorSpec = colorItem.Cxf3Recipes.Where(recipe => recipe.ColorSpecification == colorSpecID).ToList();
                        if(recipesMatchingColorSpec.Count == colorItem.Cxf3Recipes.Count) {
                            _conversionLogger.LogWarning(String.Format("Removing Color [{0}] because the spectral data geometry [{1}] does not match the selected geometry [{2}]",
                                                                       colorItem.ColorName, cxf3ColorSpec.Geometry, _geometry));
                            _paintLine.Cxf3ColorItems.Remove(colorItem);
                            _recordsDiscarded++;
                        } else {
                            int index = _paintLine.Cxf3ColorItems.IndexOf(colorItem);
                            if(index >= 0) {
                                Cxf3ColorItem colorItemForFormula = _paintLine.Cxf3ColorItems.ElementAt(index);
                                foreach(Cxf3Recipe recipe in recipesMatchingColorSpec) {
                                    _conversionLogger.LogWarning(String.Format("Removing formula for Color [{0}] because the formula geometry [{1}] does not match the selected geometry [{2}]",
                                                                               colorItem.ColorName, cxf3ColorSpec.Geometry, _geometry));
                                    colorItemForFormula.Cxf3Recipes.Remove(recipe);
                                    _recordsDiscarded++;
                                }
                            }
                        }
                    }
                }
            }
        }

       /// <summary>
       /// Drops colors with an empty recipe list but warns only for standard colors and does not
       /// add to the discard count. The list is rebuilt with Except, which also keeps only one copy
       /// of any item listed more than once.
       /// </summary>
       public void DiscardColorsWithNoRecipes() {
            var colorItemsToDelete = new List<Cxf3ColorItem>();
            foreach(Cxf3ColorItem colorItem in _paintLine.Cxf3ColorItems) {
                if(!colorItem.Cxf3Recipes.Any()) {
                    colorItemsToDelete.Add(colorItem);
                    if(colorItem.IsStandard) {
                        string message = String.Format("Discarded color {0} because it contains no formulas.", colorItem.ColorName);
                        _conversionLogger.LogWarning(message);
                    }
                }
            }
            var colorItemsToKeep = new List<Cxf3ColorItem>(_paintLine.Cxf3ColorItems.Except(colorItemsToDelete));
            _paintLine.Cxf3ColorItems.Clear();
            _paintLine.AddCxf3ColorItems(colorItemsToKeep);
        }

        /// <summary>
        /// The name check (over 40 characters) runs before the number check (over 20), so a color
        /// failing both is logged and counted once.
        /// </summary>
        public void DiscardColorsWithLongNames() {
            var colorItemsToDelete = new List<Cxf3ColorItem>();
            foreach(Cxf3ColorItem colorItem in _paintLine.Cxf3ColorItems) {
                if(colorItem.ColorName.Length > 40) {
                    colorItemsToDelete.Add(colorItem);
                    string message = String.Format("Discarded color {0} because its name is longer than 40 characters.", colorItem.ColorName);
                    _conversionLogger.LogWarning(message);
                    _recordsDiscarded++;
                } else if(colorItem.ColorNumber.Length > 20) {
                    colorItemsToDelete.Add(colorItem);
                    string message = String.Format("Discarded color {0} because its color number is longer than 20 characters.", colorItem.ColorName);
                    _conversionLogger.LogWarning(message);
                    _recordsDiscarded++;
                }
            }
            var colorItemsToKeep = new List<Cxf3ColorItem>(_paintLine.Cxf3ColorItems.Except(colorItemsToDelete));
            _paintLine.Cxf3ColorItems.Clear();
            _paintLine.AddCxf3ColorItems(colorItemsToKeep);
        }

        /// <summary>
        /// Removes recipes whose base (first colorant) name exceeds 20 characters; recipes without
        /// colorants are skipped. The warning and record count apply only to standard colors, but
        /// the base is always counted and removed from the IFS files. recipesToDelete grows across
        /// colors, and each color keeps only its recipes absent from it.
        /// </summary>
        public void DiscardRecipesWithLongBaseNames() {
            var recipesToDelete = new List<Cxf3Recipe>();
            foreach(Cxf3ColorItem colorItem in _paintLine.Cxf3ColorItems) {
                foreach(Cxf3Recipe recipe in colorItem.Cxf3Recipes) {
                    if(recipe.Colorants.Any() && recipe.Colorants[0].Name.Length > 20) {
                        recipesToDelete.Add(recipe);
                        if(colorItem.IsStandard) {
                            string message = String.Format("Discarded formula in color:{0} with base:{1} because its name is longer than 20 characters.", colorItem.ColorName, recipe.Colorants[0].Name);
                            _conversionLogger.LogWarning(message);
                            _recordsDiscarded++;
                        }
                        DiscardThisBaseFromIFS(recipe.Colorants[0]);
                        _basesDiscarded++;
                    }
                }
                var recipesToKeep = new List<Cxf3Recipe>(colorItem.Cxf3Recipes.Except(recipesToDelete));
                colorItem.Cxf3Recipes.Clear();
                colorItem.AddCxf3Recipes(recipesToKeep);
            }
        }
        
        /// <summary>
        /// Removes each IFS colorant whose Id equals the base's Id; matches are collected with
        /// ToList first, so removal does not happen while that sequence is being enumerated.
        /// </summary>
        private void DiscardThisBaseFromIFS(Cxf3Colorant cxf3Colorant) {
            foreach(IIFSFile ifsFile in _ifsFiles) {
                IList<IFSColorant> IFSColorants = ifsFile.GetColorants();
                List<IFSColorant> baseList = IFSColorants.Where(color => color.Id == cxf3Colorant.Id).ToList();
                baseList.ForEach(baseColor => ifsFile.GetColorants().Remove(baseColor));
            }
        }

        /// <summary>
        /// Collects files first and removes them in a second loop, because removing from _ifsFiles
        /// inside its own foreach would throw. The Contains check means a repeated entry is only
        /// logged and counted while a copy is still present.
        /// </summary>
        public void DiscardIFSFilesWithLongProductNames() {
            var filesToDiscard = new List<IIFSFile>();
            foreach(IIFSFile IFSFile in _ifsFiles) {
                if(IFSFile.GetProductName().Length > 40) {
                    filesToDiscard.Add(IFSFile);
                }
            }
            foreach(IIFSFile fileToDiscard in filesToDiscard) {
                if(_ifsFiles.Contains(fileToDiscard)) {
                    _ifsFiles.Remove(fileToDiscard);
                    string message = String.Format("Discarded IFS file with product name {0} because the product name is longer than 40 characters.", fileToDiscard.GetProductName());
                    _conversionLogger.LogWarning(message);
                    _recordsDiscarded++;
                }
            }
        }
        
        /// <summary>
        /// Same two-phase removal as the long-name pass; the log names the file by IfsFilename
        /// since its product name is empty.
        /// </summary>
        public void DiscardIFSFilesWithEmptyProductNames() {
            var filesToDiscard = new List<IIFSFile>();
            foreach(IIFSFile IFSFile in _ifsFiles) {
                if(StringUtils.IsEmpty(IFSFile.GetProductName())) {
                    filesToDiscard.Add(IFSFile);
                }
            }
            foreach(IIFSFile fileToDiscard in filesToDiscard) {
                if(_ifsFiles.Contains(fileToDiscard)) {
                    _ifsFiles.Remove(fileToDiscard);
                    string message = String.Format("Discarded IFS file [{0}] because the product name is empty.", fileToDiscard.IfsFilename);
                    _conversionLogger.LogWarning(message);
                    _recordsDiscarded++;
                }
            }
        }

        /// <summary>
        /// Keeps the first data item for each color-collection name and paint product and removes
        /// later duplicates, scanning from the end so RemoveAt leaves unchecked indexes intact.
        /// Items without a ColorCollectionItem are neither compared nor removed, and
        /// FormulaColorItem must be non-null. Example: [A/P1, B/P1, A/P1] becomes [A/P1, B/P1],
        /// adding 1 to recordsDiscarded.
        /// </summary>
        public static void DiscardDuplicateRecipes(List<MatchriteDatabaseConverterDataItem> dataItems, IConversionLogger conversionLogger, ref int recordsDiscarded) {
            for(int index = 0; index < dataItems.Count; index++) {
                if(null != dataItems[index].FormulaColorItem.ColorCollectionItem) {
                    for(int i = dataItems.Count - 1; i > index; i--) {
                        if(null != dataItems[i].FormulaColorItem.ColorCollectionItem && 
                              dataItems[index].FormulaColorItem.ColorCollectionItem.Name == dataItems[i].FormulaColorItem.ColorCollectionItem.Name && 
                              dataItems[index].FormulaColorItem.PaintProduct == dataItems[i].FormulaColorItem.PaintProduct) {
                            conversionLogger.LogWarning(string.Format("The Color [{0}] has a duplicate formula for Product [{1}] and will be discarded",
                                                                      dataItems[index].FormulaColorItem.ColorCollectionItem.Name, dataItems[index].FormulaColorItem.PaintProduct));
                            recordsDiscarded++;
                            dataItems.RemoveAt(i);
                        }
                    }
                }
            }
        }
    }
}
