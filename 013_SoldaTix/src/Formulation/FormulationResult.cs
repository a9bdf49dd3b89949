/*
 * Models the output of a formulation run. Each FormulationResult carries match scores, colour
 * differences and an expected Lab for one formula, and owns an ordered list of FormulaCanResult
 * objects, each with its own can size, base and colorant amounts. Can results are appended through
 * AddFormulaCanResult, and GetDefaultCanResult picks the one to show. FormulaResultUtility drops
 * results whose default-can colorant list repeats an earlier one.
 */
namespace SoldaTix.Formulation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ColorLibWrapper.ColorSpace;
    using SoldaTix.CanSizes;
    using SoldaTix.Paint;

    /// <summary>
    /// One formula returned by a formulation engine, with a result per can size.
    /// </summary>
    public class FormulationResult
    {
        /// <summary>
        /// Private and read-only, so it grows only through AddFormulaCanResult; insertion order
        /// matters because GetDefaultCanResult falls back to the first entry.
        /// </summary>
        private readonly List<FormulaCanResult> _formulaCanResults = new List<FormulaCanResult>();

        /// <summary>
        /// Chains to the full constructor with SortCategory set to Traditional, the category that
        /// sorts first.
        /// </summary>
        public FormulationResult(string id, double matchRating, double de1, double de2, double de3, Lab expectedLab,
                                 int formulaCategory, double originalMatchRating, EMatchriteIlluminant illuminant)
            : this(id, matchRating, de1, de2, de3, expectedLab, formulaCategory, originalMatchRating, illuminant, EFormulaColorantCombinationCategory.Traditional)
        {
        }

        public FormulationResult(string id, double matchRating, double de1, double de2, double de3, Lab expectedLab,
                                 int formulaCategory, double originalMatchRating, EMatchriteIlluminant illuminant,
                                 EFormulaColorantCombinationCategory sortCategory)
        {
            ID = id;
            MatchRating = matchRating;
            DE1 = de1;
            DE2 = de2;
            DE3 = de3;
            ExpectedLab = expectedLab;
            FormulaCategory = formulaCategory;
            OriginalMatchRating = originalMatchRating;
            Illuminant = illuminant;
            SortCategory = sortCategory;
        }

        public string ID { get; private set; }
        public double MatchRating { get; private set; }
        public double DE1 { get; private set; }
        public double DE2 { get; private set; }
        public double DE3 { get; private set; }
        public Lab ExpectedLab { get; private set; }
        public int FormulaCategory { get; private set; }
        public double OriginalMatchRating { get; private set; }
        public EMatchriteIlluminant Illuminant { get; private set; }

        /// <summary>
        /// A lower category sorts first.
        /// </summary>
        public EFormulaColorantCombinationCategory SortCategory { get; set; }
        public string PopupMessage { get; set; }

        /// <summary>
        /// Exposes the live list typed as IEnumerable, so later additions show through and adding
        /// goes through AddFormulaCanResult.
        /// </summary>
        public IEnumerable<FormulaCanResult> FormulaCanResults
        {
            get { return _formulaCanResults; }
        }

        public void AddFormulaCanResult(FormulaCanResult formulaCanResult)
        {
            _formulaCanResults.Add(formulaCanResult);
        }

        /// <summary>
        /// The can result marked as default, else the first one, else null.
        /// </summary>
        public FormulaCanResult GetDefaultCanResult()
        {
            // Example: can results [A, B] with only B marked default gives B; with none marked it
            // gives A; with several marked it gives the first marked one; with none added it gives
            // null.
            return _formulaCanResults.FirstOrDefault(r => r.IsDefault) ?? _formulaCanResults.FirstOrDefault();
        }

        /// <summary>
        /// Compares ID, the rating and DE values, ExpectedLab, FormulaCategory, OriginalMatchRating
        /// and Illuminant; SortCategory, PopupMessage and the can results are ignored, so results
        /// holding different colorant amounts can still be equal.
        /// </summary>
        public bool Equals(FormulationResult other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other.ID, ID) && other.MatchRating.Equals(MatchRating) && other.DE1.Equals(DE1) && other.DE2.Equals(DE2)
                   && other.DE3.Equals(DE3) && Equals(other.ExpectedLab, ExpectedLab) && other.FormulaCategory == FormulaCategory
                   && other.OriginalMatchRating.Equals(OriginalMatchRating) && other.Illuminant == Illuminant;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact type, so an instance of a derived class never equals a
            // FormulationResult.
            if (obj.GetType() != typeof(FormulationResult)) return false;
            return Equals((FormulationResult)obj);
        }

        public override int GetHashCode()
        {
            // Mixes the same fields as Equals except ExpectedLab, so equal results always hash
            // alike; a null ID counts as 0, and unchecked lets the multiply by 397 wrap on
            // overflow instead of throwing.
            unchecked
            {
                int result = (ID != null ? ID.GetHashCode() : 0);
                result = (result * 397) ^ MatchRating.GetHashCode();
                result = (result * 397) ^ DE1.GetHashCode();
                result = (result * 397) ^ DE2.GetHashCode();
                result = (result * 397) ^ DE3.GetHashCode();
                result = (result * 397) ^ FormulaCategory;
                result = (result * 397) ^ OriginalMatchRating.GetHashCode();
                result = (result * 397) ^ (int)Illuminant;
                return result;
            }
        }

        public override string ToString()
        {
            return String.Format("ID: {0}, MatchRating: {1}, DE1: {2}, DE2: {3}, DE3: {4}, SortCategory: {5}", ID, MatchRating, DE1, DE2, DE3, SortCategory);
        }
    }

    /// <summary>
    /// A formula for one can size and base.
    /// </summary>
    public class FormulaCanResult
    {
        /// <summary>
        /// The caller's list is stored as given, not copied, so later changes to it show here; a
        /// null list becomes an empty one, so PigmentQuantityList is never null after construction.
        /// </summary>
        public FormulaCanResult(bool isDefault, ICanSize canSize, Base formulaBase, string barcode, double cost, double volume,
                                List<IPigmentQuantity> pigmentQuantityList)
        {
            IsDefault = isDefault;
            CanSize = canSize;
            FormulaBase = formulaBase;
            Barcode = barcode;
            Cost = cost;
            Volume = volume;
            PigmentQuantityList = pigmentQuantityList ?? new List<IPigmentQuantity>();
        }

        public bool IsDefault { get; private set; }
        public ICanSize CanSize { get; private set; }
        /// <summary>
        /// The only can-result property with a public setter, so the base can be swapped after
        /// construction.
        /// </summary>
        public Base FormulaBase { get; set; }
        public string Barcode { get; private set; }
        public double Cost { get; private set; }
        public double Volume { get; private set; }
        public List<IPigmentQuantity> PigmentQuantityList { get; private set; }

        public List<IPigmentQuantity> GetPigmentList()
        {
            return PigmentQuantityList;
        }

        public override string ToString()
        {
            return String.Format("IsDefault: {0}, CanSize: {1}, Base: {2}, Volume: {3}", IsDefault, CanSize, FormulaBase, Volume);
        }
    }

    public static class FormulaResultUtility
    {
        /// <summary>
        /// Keeps the first result of each distinct default-can colorant list (same names and
        /// amounts in the same order) and drops later ones; the order is kept.
        /// </summary>
        public static List<FormulationResult> RemoveDuplicatePigmentLists(List<FormulationResult> results)
        {
            // Key example: a default can holding W 1.5 and B 0.25 gives "W=1.5|B=0.25"; the
            // round-trip "R" format with invariant culture keeps amounts that differ only in the
            // last digit apart and fixes the decimal point.
            var seen = new HashSet<string>();
            var unique = new List<FormulationResult>();
            foreach (var result in results)
            {
                var canResult = result.GetDefaultCanResult();
                // A result with no can results and one whose default can holds no colorants both
                // get the empty key, so only the first of those is kept.
                var key = canResult == null
                              ? string.Empty
                              : string.Join("|", canResult.PigmentQuantityList.Select(pq => pq.PigmentName + "=" + pq.Amount.ToString("R", System.Globalization.CultureInfo.InvariantCulture)));
                // HashSet.Add returns false for a key already seen, which drops the later result
                // while the earlier one keeps its place.
                if (seen.Add(key))
                {
                    unique.Add(result);
                }
            }
            return unique;
        }
    }
}
