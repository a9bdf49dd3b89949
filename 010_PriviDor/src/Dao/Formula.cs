/*
 * Holds the data for one formula: the product line, up to three option strings, pigment
 * quantities, a cost array, flag and message codes, can size, base name and delimiters. Either
 * full constructor fills every field at once, and most setters are private after that.
 * LastProductLine picks the most specific option that is set and falls back to the product line.
 * Equals compares every field, handing the pigment lists to PigmentQuantityComparer and checking
 * the cost arrays one element at a time. ToString builds a display line whose pigment text comes
 * from each quantity's FormulaString.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SoldaTix;
using SoldaTix.CanSizes;
using SoldaTix.Utility;

namespace PriviDor.Dao
{
    public class Formula
    {
        private string _productLine;

        /// <summary>
        /// DAO class that stores formula data.
        /// </summary>
        public Formula(string productLine, float[] cost, short misFlags,IList<IPigmentQuantity> pigmentQuantities, ICanSize cansize, string baseName, IDelimiters delimiters, short messageID, string option1, string option2, string option3)
        {
            ProductLine = productLine;
            Option1 = option1;
            Option2 = option2;
            Option3 = option3;
            PigmentQuantities = pigmentQuantities;
            Cost = cost;
            MisFlags = misFlags;
            CanSize = cansize;
            BaseName = baseName;
            Delimiters = delimiters;
            MessageID = messageID;

        }

        /// <summary>
        /// Takes the options from a list by position. Missing entries become null and any entries
        /// after the third are ignored, so ["A","B"] gives Option1 "A", Option2 "B" and Option3
        /// null. A null list throws when Count is read.
        /// </summary>
        public Formula(string productLine, float[] cost, short misFlags, IList<IPigmentQuantity> pigmentQuantities, ICanSize cansize, string baseName, IDelimiters delimiters, short messageID, IList<string> options)
        {
            ProductLine = productLine;
            Option1 = options.Count > 0 ? options[0] : null;
            Option2 = options.Count > 1 ? options[1] : null;
            Option3 = options.Count > 2 ? options[2] : null;
            PigmentQuantities = pigmentQuantities;
            Cost = cost;
            MisFlags = misFlags;
            CanSize = cansize;
            BaseName = baseName;
            Delimiters = delimiters;
            MessageID = messageID;

        }

        /// <summary>
        /// Leaves every property at its default (null or zero). Only the options and CanSize have
        /// public setters, so the other fields cannot be filled in later from outside.
        /// </summary>
        public Formula()
        {

        }

        public string ProductLine
        {
            get { return _productLine; }
            private set { _productLine = value; }
        }

        public IList<IPigmentQuantity> PigmentQuantities { get; private set; }

        public string Option1 { get; set; }

        public string Option2 { get; set; }

        public string Option3 { get; set; }

        public float[] Cost { get; private set; }

        public short MisFlags { get; private set; }

        public short MessageID { get; private set; }

        public ICanSize CanSize { get; set; }

        public string BaseName { get; private set; }

        public IDelimiters Delimiters { get; private set; }

        public string LastProductLine
        {
            get
            {
                // Checks from Option3 down to Option1 and returns the first one
                // StringUtils.IsEmpty does not report as empty. For example, Option1 "X" with
                // Option2 and Option3 empty returns "X", and with all three empty the result is
                // ProductLine.
                if (!StringUtils.IsEmpty(Option3))
                {
                    return Option3;
                }
                if (!StringUtils.IsEmpty(Option2))
                {
                    return Option2;
                }
                if (!StringUtils.IsEmpty(Option1))
                {
                    return Option1;
                }
                return this.ProductLine;
            }
        }

        public bool Equals(Formula other)
        {
            // A null argument never equals this object, and the same instance always does; both
            // checks run before any field is read.
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // The static Equals(object, object) calls accept null on either side, so two null
            // fields count as equal here.
            return Equals(other._productLine, _productLine) && ArePigmentQuantitiesSame(other) && Equals(other.Option1, Option1) && Equals(other.Option2, Option2) && Equals(other.Option3, Option3) && AreCostsSame(other.Cost, Cost) && other.MisFlags == MisFlags && other.MessageID == MessageID && Equals(other.CanSize, CanSize) && Equals(other.BaseName, BaseName) && Equals(other.Delimiters, Delimiters);
        }

        private static bool AreCostsSame(float[] a, float[] b)
        {
            // Returns true for the same array, and this also covers both arrays being null.
            if (ReferenceEquals(a, b)) return true;
            if (a == null || b == null || a.Length != b.Length) return false;
            for (var i = 0; i < a.Length; i++)
            {
                // float.Equals treats NaN as equal to NaN, unlike ==, so two arrays holding NaN at
                // the same index still match.
                if (!a[i].Equals(b[i])) return false;
            }
            return true;
        }

        /// <summary>
        /// Compares the passed-in formula's pigment quantities to this object's pigment quantities.
        /// NOTE:  this has to be a method, not simply a comparison, because we are also asserting that
        /// the pigments in each are in the exact same order as well.
        /// </summary>
        /// <param name="other">Other formula to compare to.</param>
        /// <returns>"TRUE" if pigment quantities are identical in both content and order.</returns>
        private bool ArePigmentQuantitiesSame(Formula other)
        {
            var pigmentQuantityComparer = new PigmentQuantityComparer();
            return pigmentQuantityComparer.ArePigmentQuantityListEqual(PigmentQuantities, other.PigmentQuantities);
        }

        public override int GetHashCode()
        {
            // Overflow from the repeated multiply by 397 wraps instead of throwing. Each field is
            // XORed in, and a null field adds 0.
            unchecked
            {
                var result = (_productLine != null ? _productLine.GetHashCode() : 0);
                result = (result * 397) ^ (PigmentQuantities != null ? PigmentQuantities.GetHashCode() : 0);
                result = (result * 397) ^ (Option1 != null ? Option1.GetHashCode() : 0);
                result = (result * 397) ^ (Option2 != null ? Option2.GetHashCode() : 0);
                result = (result * 397) ^ (Option3 != null ? Option3.GetHashCode() : 0);
                result = (result * 397) ^ (Cost != null ? Cost.GetHashCode() : 0);
                result = (result * 397) ^ MisFlags.GetHashCode();
                result = (result * 397) ^ MessageID.GetHashCode();
                result = (result * 397) ^ (CanSize != null ? CanSize.GetHashCode() : 0);
                result = (result * 397) ^ (BaseName != null ? BaseName.GetHashCode() : 0);
                result = (result * 397) ^ (Delimiters != null ? Delimiters.GetHashCode() : 0);
                return result;
            }
        }

        public override string ToString()
        {
            return String.Format("ProductLine: {0}, Pigments: {1}, Cost: {2}, MisFlags: {3}, MessageID: {4}", ProductLine, GetPigmentList(), Cost, MisFlags, MessageID);
        }

        private string GetPigmentList()
        {
            var sb = new StringBuilder();
            // A null PigmentQuantities gives an empty string. Otherwise each FormulaString gets a
            // leading space, so two pigments "A" and "B" produce " A B".
            foreach (var pigmentQuantity in PigmentQuantities ?? new List<IPigmentQuantity>())
            {
                sb.Append(" " + pigmentQuantity.FormulaString);
            }
            return sb.ToString();
        }
    }
}
