/*
 * Wraps one reusable FileHelpers engine for CRFRecord: it reads a whole file into records, or
 * writes a single record as text.
 */
using System.Collections.Generic;
using FileHelpers;

namespace WombatLegacy.Crf {
    public class CRFFileHelperEngine {
        // Keep the engine
        readonly FileHelperEngine<CRFRecord> _engine = new FileHelperEngine<CRFRecord>();

        public CRFRecord[] LoadRecords(string filePath) {
            return _engine.ReadFile(filePath);
        }

        public string GetRecordAsString(CRFRecord record) {
            List<CRFRecord> records = new List<CRFRecord>() { record };
            // Removes every platform newline from the engine's output, so the record comes back as
            // one unbroken line.
            return _engine.WriteString(records).Replace(System.Environment.NewLine, "");
        }
    }
}
