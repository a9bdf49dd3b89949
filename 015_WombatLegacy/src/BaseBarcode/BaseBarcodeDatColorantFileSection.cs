/*
 * Holds one colorant-file block of a barcode .dat file. It keeps the colorant file name and the
 * four menu selections that identified it, plus the product line and the BASE= lines that are
 * filled in during matching.
 */
using System.Collections.Generic;

namespace WombatLegacy.BaseBarcode
{
    public class BaseBarcodeDatColorantFileSection
    {
        public string ColorantFilename { get; private set; }
        public List<string> Selections { get; private set; }
        public string ProductLine { get; set; }
        public List<string> BaseAndBarcodes { get; set; }

        public BaseBarcodeDatColorantFileSection(string colorantFilename, List<string> selections)
        {
            ColorantFilename = colorantFilename;
            Selections = selections;
            BaseAndBarcodes = new List<string>();
        }
    }
}
