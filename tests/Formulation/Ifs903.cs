/*
 * Builds the text of an INI-style colorant file. It starts with a [General] section of product and
 * unit settings. The bases White and Deep follow, each with its K/S lines and per-can
 * [NWSettings], then the four colorants. It ends with [End] and CRLF line breaks.
 */
using System.Collections.Generic;
using System.Linq;
using static Tests.Formulation.PaintSpectra;

namespace Tests.Formulation
{
    /// <summary>The IFS colorant file of the 903 test paint line: two bases and four colorants.</summary>
    internal static class Ifs903
    {
        public static string Text()
        {
            var lines = new List<string>
            {
                "[General]", "szProductName=Test Paint", "nShotDisplayType=0", "ResinUnits=0", "bFullCombinatorial=0",
                "OunceName=Ounces", "OUNCE=1", "ShotName=Shots", "SHOT=48", "FractionName=Halves", "FRACTION=2",
                "SortedResinIDs=1,2", "CAN1=Quart", "CAN1Enabled=1", "CAN2=Gallon", "CAN2Enabled=1"
            };
            // The bases get IDNumbers 1 and 2, which match SortedResinIDs=1,2 above.
            int id = 1;
            // Per can: prefill, maximum formulation volume, (unused), maximum correction volume, in oz.
            foreach (var b in new[] { White, Deep })
            {
                lines.AddRange(new[] { "[Colorant]", "ID=" + b.Name, "IDNumber=" + id, "UniqueID=" + b.Name });
                lines.AddRange(KSLines(b, false));
                // The prefill and the correction maximum are 90% and 110% of each can: 28.8 and
                // 35.2 for the 32 oz quart, 115.2 and 140.8 for the 128 oz gallon.
                lines.AddRange(new[] { "[NWSettings]", "CAN1=28.8,32,0,35.2", "CAN2=115.2,128,0,140.8" });
                id++;
            }
            // Colorant IDNumbers start at 11 and do not touch the base numbers.
            id = 11;
            foreach (var c in Colorants)
            {
                lines.AddRange(new[] { "[Colorant]", "ID=" + c.Name, "IDNumber=" + id++, "UniqueID=" + c.Name });
                lines.AddRange(KSLines(c, false));
            }
            lines.Add("[End]");
            // The trailing CRLF ends the [End] line as well.
            return string.Join("\r\n", lines) + "\r\n";
        }
    }
}
