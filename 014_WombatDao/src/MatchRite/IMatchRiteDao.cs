using System.Collections.Generic;
using SoldaTix;

namespace WombatDao.MatchRite
{
        /// <summary>
        /// Colorant costs, colorant set settings, price bands and harmony enable state.
        /// </summary>
        public interface IMatchRiteDao
        {
                /// <summary>
                /// Availability is passed as a string, not a bool.
                /// </summary>
                void UpdateColorant(
                        string colorantId,
                        string colorantSetName,
                        string databasePartNumber,
                        string databaseVersion,
                        double cost,
                        string isAvailableForFormulation );


                /// <summary>
                /// Fills costs into the passed list and returns a success flag.
                /// </summary>
                bool GetColorantCosts( List<DisplayPigment> colorantList );

                List<DisplayPigment> GetColorantCosts();

                /// <summary>
                /// Returns colorant costs without the colorant set name.
                /// </summary>
                List<DisplayPigment> GetColorantCostsWithoutColorantSetName();

                /// <summary>Sets the colorant set name for the passed display pigment.</summary>
                /// <param name="displayPigment">The display pigment to associate with the passed colorant set name.</param>
                /// <param name="colorantSetName">The colorant set name to associate with the passed display pigment.</param>
                /// <returns>True if the function was successful in setting the colorant set name for the passed display pigment.</returns>
                bool UpdateColorantSetName( DisplayPigment displayPigment, string colorantSetName );

                ColorantSetSettings GetColorantSetSettings( string colorantSetName );

                bool UpdateColorantSetSetting( ColorantSetSettings colorantSetSettings);

                List<PriceBand> GetPriceBands();

                bool UpdatePriceBand( PriceBand priceBand);

                /// <summary>
                /// Lists the names of harmonies that are disabled.
                /// </summary>
                List<string> GetDisabledHarmonyList();

                bool UpdateHarmonyEnableState(string harmonyName, bool enable);
        }
}
