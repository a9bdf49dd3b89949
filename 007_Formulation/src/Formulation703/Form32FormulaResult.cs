/*
 * Holds one formula of a Form32 result, with the identifier, expected Lab, volume, category, match
 * ratings and three DE values. Every property has a private setter, so the constructor fixes these
 * values. The pigment list is the exception: it starts empty and grows through AddPigmentQuantity.
 */
using System.Collections.Generic;
using ColorLibWrapper.ColorSpace;

namespace Formulation.Formulation703
{
    public class Form32FormulaResult : IForm32FormulaResult
    {
        public Form32FormulaResult(
            string ID,
            Lab expectedLab,
            double volume,
            int formulaCategory,
            double matchRating,
            double originalMatchRating,
            double realDE1,
            double realDE2,
            double realDE3)
        {
            this.ID = ID;
            ExpectedLab = expectedLab;
            Volume = volume;
            FormulaCategory = formulaCategory;
            MatchRating = matchRating;
            OriginalMatchRating = originalMatchRating;
            RealDE1 = realDE1;
            RealDE2 = realDE2;
            RealDE3 = realDE3;
            // Created empty so AddPigmentQuantity can append without a null check.
            PigmentQuantities = new List<IForm32PigmentQuantity>();
        }

        /// <summary>
        /// Appends in call order and keeps duplicates as separate entries.
        /// </summary>
        public void AddPigmentQuantity(IForm32PigmentQuantity pigmentQuantity)
        {
            this.PigmentQuantities.Add(pigmentQuantity);
        }

        public string ID
        {
            get;
            private set;
        }

        public Lab ExpectedLab
        {
            get;
            private set;
        }

        /// <summary>
        /// The setter is private, but the List itself is exposed, so callers can also change its
        /// contents directly.
        /// </summary>
        public List<IForm32PigmentQuantity> PigmentQuantities
        {
            get;
            private set;
        }

        public double Volume
        {
            get;
            private set;
        }

        public int FormulaCategory
        {
            get;
            private set;
        }

        public double MatchRating
        {
            get;
            private set;
        }

        public double OriginalMatchRating
        {
            get;
            private set;
        }

        public double RealDE1
        {
            get;
            private set;
        }

        public double RealDE2
        {
            get;
            private set;
        }

        public double RealDE3
        {
            get;
            private set;
        }
    }
}
