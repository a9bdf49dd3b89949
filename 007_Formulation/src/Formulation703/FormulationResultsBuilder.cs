/*
 * Converts an IForm32Result into FormulationResult objects for one can size, adding data from the
 * paint database. The constructor captures one database, its delimiters, its colorant file and the
 * alternate base names, so one instance serves one formulation run. Each formula gets one can
 * result. That can result holds the base resolved through the alternate-name table and the
 * database, the database's own can size, and pigment quantities rescaled into the delimiter units
 * and coloured from the database's colorant list. A can size or base that the database lacks
 * throws and ends the whole build.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.Formulation;
using SoldaTix.Paint;
using SoldaTix.Utility;
using WombatDao;
using WombatLegacy;
using WombatLegacy.Dao;
using WombatLegacy.Properties;
using Base = SoldaTix.Paint.Base;

namespace Formulation.Formulation703
{
    public class FormulationResultsBuilder
    {
        private readonly IDelimiters _delimiters;
        /// <summary>
        /// The keys combine the colorant file, a can size and a base name, and each value is the
        /// display name to use for that base.
        /// </summary>
        private readonly Dictionary<BaseAltNameKey, string> _altBaseNames;
        private readonly IPaintDatabaseDao _paintDatabaseDao;
        private readonly IDatabase _paintDatabase;
        private readonly string _colorantFile;
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(FormulationResultsBuilder));

        public FormulationResultsBuilder(IDelimiters delimiters, Dictionary<BaseAltNameKey, string> altBaseNames, IPaintDatabaseDao paintDatabaseDao, IDatabase paintDatabase, string colorantFile)
        {
            _delimiters = delimiters;
            _altBaseNames = altBaseNames;
            _paintDatabaseDao = paintDatabaseDao;
            _paintDatabase = paintDatabase;
            _colorantFile = colorantFile;
        }

        /// <summary>
        /// Results come out in the same order as form32Results.Formulas. The header's primary
        /// illuminant is copied into every result.
        /// </summary>
        public List<FormulationResult> BuildFormulationResults(IForm32Result form32Results, ICanSize canSize)
        {
            var results = new List<FormulationResult>();

            foreach (var formulation in form32Results.Formulas)
            {
                var result = new FormulationResult(formulation.ID, formulation.MatchRating, formulation.RealDE1,
                                                   formulation.RealDE2, formulation.RealDE3, formulation.ExpectedLab,
                                                   formulation.FormulaCategory, formulation.OriginalMatchRating,
                                                   form32Results.PrimaryIlluminant);

                // The database passed here is the one captured by the constructor.
                var canResult = BuildFormulaCanResult(formulation, form32Results, canSize, _paintDatabase);

                if (canResult != null)
                {
                    result.AddFormulaCanResult(canResult);
                    results.Add(result);
                }
            }

            return results;
        }

        private FormulaCanResult BuildFormulaCanResult(IForm32FormulaResult res, IForm32Result form32Results, ICanSize canSize, IDatabase paintDatabase)
        {
            var pigmentQuantities = GetPigmentQuantities(res, _delimiters, _paintDatabaseDao.GetColorantsForDatabase(paintDatabase));
            string displayName;
            // The display name is looked up with the caller's can size first.
            if(_altBaseNames.ContainsKey(new BaseAltNameKey(_colorantFile, canSize, form32Results.BaseName)))
            {
                displayName = _altBaseNames[new BaseAltNameKey(_colorantFile, canSize, form32Results.BaseName)];
            }
            else
            {
                // On a miss, the lookup is retried with a CanSize that copies the name, volume and
                // number but has a blank second argument, so entries stored that way still match.
                // If both lookups miss, the raw base name is used.
                var container = new CanSize(canSize.Name, "", canSize.Volume, canSize.Number);
                if(_altBaseNames.ContainsKey(new BaseAltNameKey(_colorantFile, container, form32Results.BaseName)))
                {
                    displayName = _altBaseNames[new BaseAltNameKey(_colorantFile, container, form32Results.BaseName)];
                }
                else
                {
                    displayName = form32Results.BaseName;
                }
            }
            // This Base carries the name, the resolved display name and the number. It is only
            // used to pick the matching base out of the database.
            var baseSelection = new Base(form32Results.BaseName, displayName, form32Results.BaseNumber);

            // The database's own can size and base objects replace the caller's objects in the
            // result.
            var canSizePaintDatabase = GetCanSize(paintDatabase, canSize);
            var basePaintDatabase = GetBases(paintDatabase, canSize, baseSelection);

            // The reject-test flag, image and reject percentage are fixed values here. The volume
            // comes from the parsed formula.
            var result = new FormulaCanResult(true,              // passed performs reject test
                                              canSizePaintDatabase,
                                              basePaintDatabase,
                                              "",                // image
                                              0,                 // reject %
                                              res.Volume,
                                              pigmentQuantities);
            return result;
        }

        /// <summary>
        /// The match is on an exact, case-sensitive Name and the first hit is taken. No hit logs an
        /// error and throws ApplicationException.
        /// </summary>
        private ICanSize GetCanSize(IDatabase paintDatabase, ICanSize canSize)
        {
            var paintDatabaseCanSize = _paintDatabaseDao.GetCanSizesFor(paintDatabase).FirstOrDefault(
                can => can.Name.Equals(canSize.Name));
            if (paintDatabaseCanSize != null)
            {
                return paintDatabaseCanSize;
            }
            else
            {
                Log.Error(string.Format("Formulation had results, but failed to find a matching Can Size [{0}] in paint database [{1}]", canSize.Name, paintDatabase.Part));
                throw new ApplicationException("Can size in formulation result does not match any known can sizes in paint database");
            }
        }

        /// <summary>
        /// The first pass requires the name (ignoring case), compatible display names and an equal
        /// base number. The second pass drops the display-name test. If both passes find nothing, a
        /// FormulationException is thrown. The first hit is cast with "as", so a non-Base object
        /// would come back as null.
        /// </summary>
        private Base GetBases(IDatabase paintDatabase, ICanSize canSize, IBase baseSelection)
        {
            var basesForDatabaseAndCanSize = _paintDatabaseDao.GetBasesForDatabaseAndCanSize(paintDatabase, canSize);
            var matchingBases = basesForDatabaseAndCanSize.Where(formulaBase => formulaBase.Name.EqualsIgnoreCase(baseSelection.Name) &&
                DoBaseDisplayNamesMatch(baseSelection, formulaBase) && formulaBase.BaseNumber == baseSelection.BaseNumber);
            if (!matchingBases.Any())
            {
                matchingBases = basesForDatabaseAndCanSize.Where(formulaBase => formulaBase.Name.EqualsIgnoreCase(baseSelection.Name) && formulaBase.BaseNumber == baseSelection.BaseNumber);
                if(!matchingBases.Any())
                {
                    Log.Error(string.Format("Formulation had results, but failed to find a matching Base Name[{0}] DisplayName[{1}] BaseNumber[{2}] in paint database [{3}]", baseSelection.Name, baseSelection.DisplayName, baseSelection.BaseNumber, paintDatabase.Part));
                    throw new FormulationException(Strings.FormulationFailedNoValidBases);
                }
            }
            return matchingBases.First() as Base;
        }

        /// <summary>
        /// An empty display name on either side counts as a match, so "" compared with "White"
        /// gives true. Otherwise the names are compared ignoring case.
        /// </summary>
        private static bool DoBaseDisplayNamesMatch(IBase base1, IBase base2)
        {
            if (base1.DisplayName.IsEmpty() || base2.DisplayName.IsEmpty())
            {
                return true;
            }
            return base1.DisplayName.EqualsIgnoreCase(base2.DisplayName);
        }

        /// <summary>
        /// For each pigment, the ounces and shots become a volume, and that volume is split into
        /// parts using the database's delimiter units. Each quantity gets a colour from the
        /// matching colorant, and the list is sorted by pigment name.
        /// </summary>
        private static List<IPigmentQuantity> GetPigmentQuantities(IForm32FormulaResult res, IDelimiters delimiters, List<IColorant> colorants)
        {
            var quantities = new List<IPigmentQuantity>();

            // The minor unit is computed once from the delimiters, not taken from the ini's
            // effective shot size.
            float smallestDispensibleUnitSize = ShotSizeUtility.CalculateSmallestDispensibleUnit(delimiters);

            foreach (var piggy in res.PigmentQuantities)
            {
                // This scaler uses 1.0 as the major unit and the smallest dispensible unit as the
                // minor unit, which matches the ounces and shots it reads.
                var scaler = new FormulaScaler(1.0f, smallestDispensibleUnitSize, 0.0f, 0.0f);
                var pigmentQuantity = new PigmentQuantity
                {
                    PigmentName = piggy.Name,
                    MajorAmount = piggy.Ounces,
                    MinorAmount = piggy.Shots,
                    Delimiters = delimiters
                };

                // The return value is not used. The next step reads pigmentQuantity.Amount.
                scaler.GetVolumeFromParts(pigmentQuantity);

                var volumeScaler = new FormulaScaler(delimiters.MajorUnit,
                                                     delimiters.MinorUnit,
                                                     delimiters.SubMinorUnit,
                                                     delimiters.SubSubMinorUnit);
                // GetPartsFromVolume returns a new quantity object, so the name and delimiters are
                // set again on it.
                var formulaQuantity = volumeScaler.GetPartsFromVolume(pigmentQuantity.Amount);
                formulaQuantity.PigmentName = piggy.Name;
                formulaQuantity.Delimiters = delimiters;

                // The colorant ID is compared with the pigment name ignoring case, and the first
                // match wins.
                var matchingColorant = colorants.FirstOrDefault(colorant => colorant.ID.EqualsIgnoreCase(piggy.Name));
                if (matchingColorant != null)
                {
                    var ARGB = matchingColorant.ARGB;
                    formulaQuantity.ARGB = ARGB;
                    formulaQuantity.RGB = ColorTranslator.FromHtml(ARGB);
                    // The colour square is shown only when the colorant's ARGB text is non-empty.
                    formulaQuantity.IsColorSquareVisible = !string.IsNullOrEmpty(ARGB);
                }
                else
                {
                    // A pigment with no matching colorant gets Color.Empty and that colour's
                    // ToString text, and its colour square is hidden.
                    formulaQuantity.ARGB = Color.Empty.ToString();
                    formulaQuantity.RGB =  Color.Empty;
                    formulaQuantity.IsColorSquareVisible = false;
                }

                quantities.Add(formulaQuantity);
            }
            // The list is sorted with string.CompareTo, so the output order does not depend on the
            // order in the ini file.
            quantities.Sort((a, b) => a.PigmentName.CompareTo(b.PigmentName));
            return quantities;
        }
    }
}
