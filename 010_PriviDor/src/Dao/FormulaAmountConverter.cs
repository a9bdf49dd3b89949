using System.Collections.Generic;
using System.Linq;
using SoldaTix;
using SoldaTix.CanSizes;
using WombatLegacy.Dao;

namespace PriviDor.Dao
{
    /// <summary>
    /// Scales a formula-book formula from the can it is stored for into the book's other cans.
    /// </summary>
    public class FormulaAmountConverter
    {
        private readonly IList<ICanSize> _canSizes;
        private readonly bool _formulaRounding;

        public FormulaAmountConverter(IEnumerable<ICanSize> canSizes, NameDat nameDat, bool formulaRounding)
        {
            _canSizes = canSizes.ToList();
            NameDat = nameDat;
            _formulaRounding = formulaRounding;
        }

        public NameDat NameDat { get; private set; }

        /// <summary>
        /// The formula in every other can its flags allow; cans its amounts do not scale to are left
        /// out.
        /// </summary>
        public IEnumerable<Formula> Convert(Formula formula)
        {
            return _canSizes
                .Where(can => can.Number != formula.CanSize.Number
                              && FormulaBookCanSizeValidator.IsCanSizeAllowed(can.Number, formula.MisFlags))
                .Select(can => Convert(formula, can))
                .Where(converted => converted != null)
                .ToList();
        }

        /// <summary>
        /// The formula in the can of that name, or null when the book has no such can or the amounts
        /// do not scale to it.
        /// </summary>
        public Formula Convert(Formula formula, string canSizeName)
        {
            var canSize = _canSizes.FirstOrDefault(can => can.Name == canSizeName);
            return canSize == null ? null : Convert(formula, canSize);
        }

        private Formula Convert(Formula formula, ICanSize canSize)
        {
            if (!ScalingUtility.WillCanSizeScale(formula.PigmentQuantities, formula.CanSize.Volume, canSize.Volume, _formulaRounding))
            {
                return null;
            }
            bool canScale;
            var scaled = ScalingUtility.ScalePigmentCollection(formula.PigmentQuantities, formula.CanSize.Volume,
                                                               canSize.Volume, _formulaRounding, out canScale);
            if (!canScale)
            {
                return null;
            }
            return new Formula(formula.ProductLine, formula.Cost, formula.MisFlags, new List<IPigmentQuantity>(scaled), canSize,
                               formula.BaseName, formula.Delimiters, formula.MessageID,
                               formula.Option1, formula.Option2, formula.Option3);
        }
    }
}
