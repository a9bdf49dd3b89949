namespace WombatDao.MatchRite
{
    /// <summary>
    /// One PRICEBANDS row: band number (its identity), band id and the band's maximum price.
    /// </summary>
    public class PriceBand
    {
        public PriceBand(int bandNum, string bandId, double maximumPrice)
        {
            BandNum = bandNum;
            BandId = bandId;
            MaximumPrice = maximumPrice;
        }

        public int BandNum { get; set; }

        public string BandId { get; set; }

        public double MaximumPrice { get; set; }
    }
}
