/*
 * Immutable display record for one saved customer formula, with a settable Selected flag for UI
 * use; two items are equal exactly when their FormulaIDs match, and hashing uses the same key.
 */
using System;
using System.Windows.Media;

namespace WombatDao.CustomerFiles
{
    public class CustomerFormulaItem
    {
        public string ColorName { get; private set; }
        public string ColorDescription { get; private set; }
        public string JobDescription { get; private set; }
        public string FormulaCode { get; private set; }
        public string Notes { get; private set; }
        public Guid FormulaID { get; private set; }
        public string ColorNumber { get; private set; }
        public string TimeStamp { get; private set; }
        public Brush FillColor { get; private set; }
        public bool IsColorSwatchVisible { get; private set; }

        /// <summary>
        /// TimeStamp is formatted once with the current culture's short date and short time. The
        /// swatch is hidden when the brush color has R, G and B all zero, whatever its alpha, so
        /// pure black counts as no color.
        /// </summary>
        public CustomerFormulaItem(string colorName, string colorDescription, string jobDescription, string formulaCode, string notes, Guid formulaID, string colorNumber, DateTime timeStamp, SolidColorBrush fillColor)
        {
            ColorName = colorName;
            ColorDescription = colorDescription;
            JobDescription = jobDescription;
            FormulaCode = formulaCode;
            Notes = notes;
            FormulaID = formulaID;
            ColorNumber = colorNumber;
            TimeStamp = timeStamp.ToShortDateString() + " " + timeStamp.ToShortTimeString();
            FillColor = fillColor;
            var defaultValue = (fillColor.Color.R == 0) && (fillColor.Color.G == 0) && (fillColor.Color.B == 0);
            IsColorSwatchVisible = !defaultValue;
        }

        /// <summary>
        /// Not part of equality or hashing, so toggling it keeps an item's identity in sets and
        /// dictionaries.
        /// </summary>
        public bool Selected { get; set; }

        public override string ToString()
        {
            return string.Format("{0}", FormulaCode);
        }

        /// <summary>
        /// Compares FormulaID only; all other fields may differ.
        /// </summary>
        public bool Equals(CustomerFormulaItem other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return other.FormulaID.Equals(FormulaID);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires the exact type, so an instance of a derived class never equals one through
            // this overload.
            if (obj.GetType() != typeof(CustomerFormulaItem))
            {
                return false;
            }
            return Equals((CustomerFormulaItem)obj);
        }

        /// <summary>
        /// Uses only FormulaID, matching Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return FormulaID.GetHashCode();
        }
    }
}
