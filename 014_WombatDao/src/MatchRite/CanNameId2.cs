/*
 * Holds a can name paired with an integer identifier as settable properties.
 */
namespace WombatDao.MatchRite
{
    class CanNameId2
    {
        public string CanName { get; set; }
        public int CanId { get; set; }
    }
}
