namespace WombatDao.MatchRite
{
    /// <summary>
    /// A colorant as shown in the colorant cost list: its cost and availability for formulation,
    /// for one colorant set or database part and version.
    /// </summary>
    public class DisplayPigment
    {
        public string PigmentName { get; set; }

        public double PigmentCost { get; set; }

        public bool IsAvailableForFormulation { get; set; }

        public string ColorantSetName { get; set; }

        public string DatabasePart { get; set; }

        public string DatabaseVersion { get; set; }
    }
}
