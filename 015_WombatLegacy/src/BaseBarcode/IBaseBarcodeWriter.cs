/*
 * Declares writing a sequence of base-barcode items into a directory.
 */
using System.Collections.Generic;
using SoldaTix.BaseBarcode;

namespace WombatLegacy.BaseBarcode
{
    public interface IBaseBarcodeWriter
    {
        void WriteFile(IEnumerable<BaseBarcodeItem> items, string directory);
    }
}
