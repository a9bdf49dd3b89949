/*
 * Holds one colorant line of a formula as a name plus four amounts kept as text. The constructor
 * maps ounces, shots, halfshots and quartershots onto the major to sub-sub-minor properties, in
 * that order.
 */
namespace WombatLegacy.Crf
{
    public class CRFColorantRecord
    {
        public string ColorantName { get; set; }
        public string MajorAmount { get; set; }
        public string MinorAmount { get; set; }
        public string SubMinorAmount { get; set; }
        public string SubSubMinorAmount { get; set; }

        public CRFColorantRecord(string name, string ounces, string shots, string halfshots, string quartershots)
        {
            ColorantName = name;
            MajorAmount = ounces;
            MinorAmount = shots;
            SubMinorAmount = halfshots;
            SubSubMinorAmount = quartershots;
        }
    }
}
