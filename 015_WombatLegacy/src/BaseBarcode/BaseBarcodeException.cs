/*
 * Signals a barcode CSV validation failure and carries the logged message.
 */
using System;

namespace WombatLegacy.BaseBarcode
{
    public class BaseBarcodeException : Exception
    {
        public BaseBarcodeException(string message)
            : base(message)
        {
        }
    }
}
