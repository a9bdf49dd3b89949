using SoldaTix;

namespace WombatDao.MatchRite
{
    /// <summary>
    /// Key of the can size cache: a CANSIZES id is unique only within its database.
    /// </summary>
    internal class UniqueCanSizeId
    {
        public int CanSizeId { get; set; }

        public IDatabase Database { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as UniqueCanSizeId;
            return other != null && other.CanSizeId == CanSizeId && Equals(other.Database, Database);
        }

        public override int GetHashCode()
        {
            return CanSizeId ^ (Database == null ? 0 : Database.GetHashCode());
        }
    }
}
