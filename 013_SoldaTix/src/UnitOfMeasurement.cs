/*
 * Wraps an EUnitOfMeasurement value and turns it into display text from the project's resources.
 * Only Ounces and Milliliters have text; any other value makes ToString throw
 * ApplicationException.
 */
namespace SoldaTix
{
    public class UnitOfMeasurement
    {
        public EUnitOfMeasurement Unit { get; set; }

        public UnitOfMeasurement(EUnitOfMeasurement unit)
        {
            Unit = unit;
        }

        public override string ToString()
        {
            return UnitOfMeasurementUtility.ToString(Unit);
        }

        /// <summary>
        /// Static and nested, so callers can get the text for a bare enum value without creating a
        /// wrapper.
        /// </summary>
        public static class UnitOfMeasurementUtility
        {
            public static string ToString(EUnitOfMeasurement unit)
            {
                switch (unit)
                {
                    case EUnitOfMeasurement.Ounces:
                        return Properties.Resources.Ounces;
                    case EUnitOfMeasurement.Milliliters:
                        return Properties.Resources.Milliliters;
                    default:
                        throw new System.ApplicationException(string.Format(
                            "Unit of Measurement of type [{0}] is unknown", unit));
                }
            }

        }

    }
}
