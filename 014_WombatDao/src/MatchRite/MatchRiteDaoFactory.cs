/*
 * Returns a new MatchRiteDao through the IMatchRiteDao interface on each call.
 */
namespace WombatDao.MatchRite
{
    public static class MatchRiteDaoFactory
    {
        public static IMatchRiteDao CreateMatchRiteDao()
        {
            return new MatchRiteDao();
        }
    }

}
