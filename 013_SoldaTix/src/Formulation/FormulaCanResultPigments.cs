using System.Collections.Generic;

namespace SoldaTix.Formulation
{
    /// <summary>
    /// GetPigmentList as 015's ColorCombinationsSorter calls it: the can result's pigment quantities.
    /// </summary>
    public static class FormulaCanResultPigments
    {
        public static List<IPigmentQuantity> GetPigmentList(this FormulaCanResult canResult)
        {
            return canResult.PigmentQuantityList;
        }
    }
}
