/*
 * Static helpers for Form32 formulation that choose an illuminant from a colorant file name and
 * reduce a paint database's matching reflectances to 16 values. GetRefls16ForPaintDatabase picks
 * the geometry, checks that the color has it, and hands those reflectances to ParseReflsTo16Pt.
 */
namespace Formulation.Formulation703 {
    using System;
    using ColorLibWrapper.ColorSpace;
    using SoldaTix;
    using SoldaTix.Formulation;

    public static class Form32Utility
    {
        /// <summary>
        /// Only the first letter matters, in either case: a name starting with "i" or "I" selects
        /// iLab2_Studio_DataBase, and anything else selects iLab1_Studio_DataBase.
        /// </summary>
        public static EMatchriteIlluminant DetermineAutoIlluminantFor(string colorantFile)
        {
            if(colorantFile.ToLower().StartsWith("i"))
                return EMatchriteIlluminant.iLab2_Studio_DataBase;
            else
                return EMatchriteIlluminant.iLab1_Studio_DataBase;

        }

        /// <summary>
        /// The database flags are checked in order (045, then sphere, then Colorgen sphere), so the
        /// first true flag decides the geometry. A database with none of them, or a color lacking
        /// the needed geometry, throws ApplicationException.
        /// </summary>
        public static double[] GetRefls16ForPaintDatabase(IReflectanceSet reflectances, IDatabase paintDatabase)
        {
            
            if (paintDatabase.IsAlraLio045Database)
            {
                if (!reflectances.IsGeometrySupported(EGeometry.GEOMETRY_045))
                    throw new ApplicationException(string.Format("The paint database '{0}' is a 045 database, but the color does not contain 045 reflectances", paintDatabase.Name));

                return Form32Utility.ParseReflsTo16Pt(reflectances.GetReflectances(EGeometry.GEOMETRY_045));
            }
            else if (paintDatabase.IsAlraLioSphereDatabase)
            {
                if (!reflectances.IsGeometrySupported(EGeometry.GEOMETRY_SPHERE))
                    throw new ApplicationException(string.Format("The paint database '{0}' is a Sphere database, but the color does not contain Sphere reflectances", paintDatabase.Name));

                return ParseReflsTo16Pt(reflectances.GetReflectances(EGeometry.GEOMETRY_SPHERE));
            }
            else if (paintDatabase.IsColorgenSphereDatabase)
            {
                if (!reflectances.IsGeometrySupported(EGeometry.GEOMETRY_D_8))
                    throw new ApplicationException(string.Format("The paint database '{0}' is a Colorgen Sphere database, but the color does not contain Colorgen Sphere reflectances", paintDatabase.Name));

                return Form32Utility.ParseReflsTo16Pt(reflectances.GetReflectances(EGeometry.GEOMETRY_D_8));
            }
            else
                throw new ApplicationException(string.Format("Paint Database Name[{0}] Part[{1}] Geometry is not supported", paintDatabase.Name, paintDatabase.Part));
        }

        /// <summary>
        /// Accepts 16 or 31 values. Sixteen are returned as a copy, and 31 are reduced to every
        /// second value from index 0, that is indexes 0, 2, ..., 30. Any other length throws
        /// ArgumentException.
        /// </summary>
        private static double[] ParseReflsTo16Pt(double[] fullRefls)
        {
            if (fullRefls.Length == 16)
            {
                // ConvertAll with an identity function builds a new array, so the caller never
                // receives the input array itself.
                return Array.ConvertAll(fullRefls, x => x);
            }
            
            double[] retVal = new double[16];

            if (fullRefls.Length == 31)
            {
                int i = 0;
                for (int j = 0; j < retVal.Length; j++)
                {
                    retVal[j] = fullRefls[i];
                    i = i + 2;
                }
                return retVal;
            }

            throw new ArgumentException("Expected 16 or 31 reflectance values");
        }
    }
}
