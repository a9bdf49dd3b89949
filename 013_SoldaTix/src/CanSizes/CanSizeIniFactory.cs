/*
 * Builds the can size list from a Cansizes.ini file in a database folder, or from a built-in
 * default list when the file is absent. It also finds the position of a size by its volume.
 */
using System.IO;

namespace SoldaTix.CanSizes
{
    public class CanSizeIniFactory : ICanSizeIniFactory
    {
        public virtual ICanSizeINI CreateCanSizeIni(IDatabase database)
        {
            var filePath = Path.Combine(database.Path, "Cansizes.ini");
            return CreateCanSizeIni(filePath);
        }

        public virtual ICanSizeINI CreateCanSizeIni(string filePath)
        {
            return File.Exists(filePath) ? new CanSizeINI(new INIReader(filePath)) : new DefaulCanSizeINI() as ICanSizeINI;
        }

        public int GetCanSizeIndexForFile(string canSizeINIFile, float containingVolume)
        {
            var canSizeIni = new CanSizeIniFactory().CreateCanSizeIni(canSizeINIFile);

            for (int i = 0; i < canSizeIni.Cans.Count; ++i)
            {
                ICanSize size = canSizeIni.Cans[i];

                // Exact float match. With the default list, 16 returns index 3 and 17 falls
                // through to -1.
                if (size.Volume == containingVolume)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
