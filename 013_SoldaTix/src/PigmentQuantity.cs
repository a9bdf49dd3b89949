namespace SoldaTix
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using SoldaTix.Formulation;

    public class PigmentQuantity : IPigmentQuantity
    {
        private string _argb;

        public string PigmentName { get; set; }
        public double Amount { get; set; }
        public float MajorAmount { get; set; }
        public float MinorAmount { get; set; }
        public float SubMinorAmount { get; set; }
        public float SubSubMinorAmount { get; set; }
        public IDelimiters Delimiters { get; set; }
        public Color RGB { get; set; }
        public bool IsColorSquareVisible { get; set; }
        public string DispenserAmount { get; set; }
        public string DispenserVolume { get; set; }
        public bool IsUsingFormulaRounding { get; set; }

        /// <summary>
        /// Hex colour text ("#RRGGBB", "AARRGGBB" or "RRGGBB"); setting a readable value also sets RGB.
        /// </summary>
        public string ARGB
        {
            get { return _argb; }
            set
            {
                _argb = value;
                Color color;
                if (TryParseHexColor(value, out color))
                {
                    RGB = color;
                }
            }
        }

        /// <summary>
        /// The name followed by the amount written with the delimiters, or the volume when there
        /// are none.
        /// </summary>
        public string FormulaString
        {
            get
            {
                var amount = Delimiters != null
                                 ? ColorantStringCreator.CreateString(this, Delimiters)
                                 : Amount.ToString(CultureInfo.InvariantCulture);
                return (PigmentName + " " + amount).Trim();
            }
        }

        /// <summary>
        /// Splits Amount into parts of the given delimiters, rounded to the smallest unit, and
        /// keeps those delimiters.
        /// </summary>
        public void GetPartsFromVolume(IDelimiters delimiters)
        {
            Delimiters = delimiters;
            CreateScaler(delimiters).GetPartsFromVolume(this);
        }

        /// <summary>
        /// Sets Amount from the parts and the delimiters.
        /// </summary>
        public void GetVolumeFromParts()
        {
            Amount = CalculateVolumeFromParts();
        }

        public double CalculateVolumeFromParts()
        {
            if (Delimiters == null)
            {
                throw new InvalidOperationException("Delimiters must be set to calculate a volume from parts");
            }
            return CreateScaler(Delimiters).CalculateVolume(MajorAmount, MinorAmount, SubMinorAmount, SubSubMinorAmount);
        }

        /// <summary>
        /// Multiplies the volume by the factor and splits it again into parts. With formula
        /// rounding the volume becomes that of the rounded parts, so an amount below half of the
        /// smallest unit scales to zero. False for a factor that is not a positive number, or when
        /// rounding is asked for without delimiters.
        /// </summary>
        public bool ScaleBy(double scalingFactor)
        {
            if (double.IsNaN(scalingFactor) || double.IsInfinity(scalingFactor) || scalingFactor <= 0)
            {
                return false;
            }

            if (Delimiters == null)
            {
                if (IsUsingFormulaRounding)
                {
                    return false;
                }
                Amount *= scalingFactor;
                return true;
            }

            var scaler = CreateScaler(Delimiters);
            if (IsUsingFormulaRounding)
            {
                scaler.ScaleBy(scalingFactor, this);
            }
            else
            {
                Amount *= scalingFactor;
                scaler.GetPartsFromVolume(this);
            }
            return true;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public override string ToString()
        {
            return string.Format("PigmentName: {0}, Amount: {1}, Parts: {2}/{3}/{4}/{5}", PigmentName, Amount, MajorAmount, MinorAmount, SubMinorAmount, SubSubMinorAmount);
        }

        private static FormulaScaler CreateScaler(IDelimiters delimiters)
        {
            return new FormulaScaler(delimiters.MajorUnit, delimiters.MinorUnit, delimiters.SubMinorUnit, delimiters.SubSubMinorUnit);
        }

        private static bool TryParseHexColor(string text, out Color color)
        {
            color = Color.Empty;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            var hex = text.Trim().TrimStart('#');
            uint value;
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
            {
                return false;
            }
            if (hex.Length == 6)
            {
                value |= 0xFF000000;
            }
            color = Color.FromArgb(unchecked((int)value));
            return true;
        }
    }
}
