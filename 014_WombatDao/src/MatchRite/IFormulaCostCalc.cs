/*
 * Formula cost contract: it calculates a cost from pigment quantities, formats a cost string,
 * gives a database's currency code and converts can volume into units per can.
 */
using System.Collections.Generic;
using SoldaTix;

namespace WombatDao.MatchRite
{
public interface IFormulaCostCalc
{
        double Calculate(IDatabase db, List<IPigmentQuantity> pigmentQtyList, string stringForQuart, double scaleFactor);
        string GetCurrencyCode(IDatabase db);
        /// <summary>
        /// Takes unitsPerCan as an input, which GetUnitsPerCan can supply from a can volume and
        /// price band unit.
        /// </summary>
        string GetCostString(
                IDatabase db,
                List<IPigmentQuantity> pigmentList,
                double unitsPerCan,
                string qStr,
                string costStr,
                string priceBandStr,
                double scaleFactor);
        double GetUnitsPerCan( float canVolume, string selectedPriceBandUnit, string quart );
}
}
