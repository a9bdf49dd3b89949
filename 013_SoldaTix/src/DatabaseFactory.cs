/*
 * Creates database descriptors, returning a Database803 when the part number matches the 803 code
 * and a plain Database otherwise.
 */
namespace SoldaTix
{
    using System;
    using System.Collections.Generic;

    public static class DatabaseFactory
    {
        /// <summary>
        /// create an 803 database
        /// </summary>
        public static IDatabase CreateDatabase(string name, string path, string part, string version, EDatabaseType type, List<string> linkedDatabaseParts, IEnumerable<Guid> capsureLinks)
        {
            var database = new Database(name, path, part, version, type, linkedDatabaseParts, capsureLinks);
            // A temporary Database is built only to test the part number; an 803 part with a type
            // other than ColorMatchingDB is rejected with ArgumentException.
            if ( !database.IsDatabaseTypeOfPart(Database.Type803) )
            {
                return database;
            }

            if (type != EDatabaseType.ColorMatchingDB)
            {
                throw new ArgumentException("Part number is 803 and type is not a paint database");
            }

            // Database803 is built from name, path, part and version only, so the linked part
            // numbers and Capsure links passed in are not kept and it gets empty lists.
            return new Database803(name, path, part, version);
        }

        public static IDatabase CreateDatabase(string name, string path, string part, string version, EDatabaseType type)
        {
            var database = new Database(name, path, part, version, type);
            if (!database.IsDatabaseTypeOfPart(Database.Type803))
            {
                return database;
            }

            if (type != EDatabaseType.ColorMatchingDB)
            {
                throw new ArgumentException("Part number is 803 and type is not a paint database");
            }

            return new Database803(name, path, part, version);
        }
    }
}
