/*
 * Holds a can name paired with a Guid identifier as settable properties.
 */
using System;

namespace WombatDao.MatchRite
{
    class CanNameId
    {
        public string CanName { get; set; }
        public Guid CanId { get; set; }
    }
}
