// Stand-in for the tinting machine's COM object (MR_TINTERLib; a device behind COM, and Mono has
// no COM). It is the class that `new AlraLio_MR_Tinter()` creates and what TinterComWrapper drives.
// It keeps the machine's state: the port (setPort opens it, ClosePort closes it), every formula
// field set through the set* members, the colorant names and amounts by position, the colorant
// levels in its canisters, colorants out of stock, the dispenses made. It answers from what it was
// given: the machine is read, when created, from the file that the environment variable
// MR_TINTER_FILE names, one entry a line: `protocol,<brand>,<tinter id>,<protocol name>`,
// `colorant,<name>,<ounces in its canister>` and `low,<ounces>` (the low level). Without the variable
// the machine has no brands, protocols or canisters. WombatTint dispenses the formula from the
// canisters and raises LowColorant when a canister falls to the low level; DispenserWarning reports a
// tint that cannot run.
namespace MR_TINTERLib
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    public class AlraLio_MR_TinterClass : AlraLio_MR_Tinter
    {
        private readonly List<Tuple<string, string, string>> _protocols;
        private readonly Dictionary<string, string> _fields = new Dictionary<string, string>();
        private readonly Dictionary<string, SortedDictionary<int, string>> _indexedFields = new Dictionary<string, SortedDictionary<int, string>>();
        private readonly HashSet<string> _outOfStock = new HashSet<string>();

        /// <summary>The machine of the file MR_TINTER_FILE names (see the top of this file).</summary>
        public AlraLio_MR_TinterClass()
        {
            _protocols = new List<Tuple<string, string, string>>();   // brand, tinter id, protocol name
            ColorantLevels = new Dictionary<string, double>();
            var file = Environment.GetEnvironmentVariable("MR_TINTER_FILE");
            var lines = string.IsNullOrEmpty(file) ? new string[0] : File.ReadAllLines(file);
            foreach (var parts in lines.Select(l => l.Split(',').Select(p => p.Trim()).ToArray()))
            {
                if (parts[0] == "protocol") _protocols.Add(Tuple.Create(parts[1], parts[2], parts[3]));
                else if (parts[0] == "colorant") ColorantLevels[parts[1]] = double.Parse(parts[2], CultureInfo.InvariantCulture);
                else if (parts[0] == "low") LowLevel = double.Parse(parts[1], CultureInfo.InvariantCulture);
            }
            Dispenses = new List<IDictionary<string, string>>();
            TrackedDispenses = new List<object>();
            ErrorLog = new List<string>();
            State = "Idle";
        }

        /// <summary>Amount a purge takes from each canister (ounces).</summary>
        public const double PurgeAmount = 0.05;

        public Dictionary<string, double> ColorantLevels { get; private set; }
        public double LowLevel { get; private set; }
        public bool IsPortOpen { get; private set; }
        public int Mixes { get; private set; }
        public string State { get; private set; }
        public string WindowOnTop { get; private set; }
        /// <summary>Each dispense: the formula fields, and "colorant:NAME" = ounces.</summary>
        public List<IDictionary<string, string>> Dispenses { get; private set; }
        public List<object> TrackedDispenses { get; private set; }
        public List<string> ErrorLog { get; private set; }

        public string Field(string name)
        {
            string value;
            return _fields.TryGetValue(name, out value) ? value : null;
        }

        public string GetSupportedTinters()
        {
            return new XElement("Tinters", _protocols.Select(p => p.Item3).Distinct().Select(p => new XElement("Tinter", p))).ToString();
        }

        public string GetSupportedTinterBrandsAsString()
        {
            return new XElement("Tinters", _protocols.GroupBy(p => p.Item1).Select(brand => new XElement("Tinter",
                new XElement("Name", brand.Key),
                brand.Select(p => new XElement("Protocol", new XAttribute("TinterID", p.Item2), p.Item3))))).ToString();
        }

        public void WombatTint()
        {
            var protocol = Field("TinterName");
            if (!IsPortOpen)
            {
                Warn("PortNotOpen");
                return;
            }
            if (!_protocols.Any(p => p.Item3 == protocol))
            {
                Warn("UnknownTinter:" + protocol);
                return;
            }
            var amounts = FormulaAmounts();
            var missing = amounts.Keys.FirstOrDefault(c => _outOfStock.Contains(c) || !ColorantLevels.ContainsKey(c) || ColorantLevels[c] < amounts[c]);
            if (missing != null)
            {
                Warn("NotEnoughColorant:" + missing);
                return;
            }
            var dispense = new Dictionary<string, string>(_fields);
            foreach (var amount in amounts)
            {
                ColorantLevels[amount.Key] -= amount.Value;
                dispense["colorant:" + amount.Key] = amount.Value.ToString(CultureInfo.InvariantCulture);
            }
            Dispenses.Add(dispense);
            if (amounts.Keys.Any(c => ColorantLevels[c] <= LowLevel))
            {
                LowColorant?.Invoke();
            }
        }

        /// <summary>
        /// Only the name is recorded. No application window is behind this stub, so nothing is
        /// brought to the top.
        /// </summary>
        public void BringWindowToTopWombat(string application) { WindowOnTop = application ?? ""; }

        public int Purge_Italtinto()
        {
            if (!IsPortOpen)
            {
                return 0;
            }
            foreach (var colorant in ColorantLevels.Keys.ToList())
            {
                // A purge takes the fixed PurgeAmount from every canister's recorded level,
                // floored at zero. Nothing is dispensed from a machine.
                ColorantLevels[colorant] = Math.Max(0, ColorantLevels[colorant] - PurgeAmount);
            }
            if (ColorantLevels.Values.Any(level => level <= LowLevel))
            {
                LowColorant?.Invoke();
            }
            return 1;
        }

        public void Mix_Italtinto()
        {
            if (IsPortOpen)
            {
                Mixes++;
            }
            else
            {
                Warn("PortNotOpen");
            }
        }

        /// <summary>
        /// These three only set State strings. No machine is behind this stub to cancel, resume or
        /// pause, and lTimeout is kept only as text.
        /// </summary>
        public void CancelEvent() { State = "Cancelled"; }
        public void Continue() { State = "Running"; }
        public void Pause(int lTimeout) { State = "Paused:" + lTimeout; }

        public object GetLowColorantsItaltinto()
        {
            return ColorantLevels.Where(c => c.Value <= LowLevel).Select(c => c.Key).ToArray();
        }

        public void SetColorantsOutOfStock(object pOutOfStock)
        {
            _outOfStock.Clear();
            foreach (var colorant in (System.Collections.IEnumerable)pOutOfStock ?? new object[0])
            {
                _outOfStock.Add(colorant.ToString());
            }
        }

        public void ClosePort()
        {
            IsPortOpen = false;
        }

        public void TrackDispense(object pDispXml) { TrackedDispenses.Add(pDispXml); }
        public void LogErrorText(string message) { ErrorLog.Add(message); }

        public void setPort(string value)
        {
            Set("Port", value);
            IsPortOpen = !string.IsNullOrEmpty(value);
        }

        public void setFileName(string value) { Set("FileName", value); }
        public void setTinterName(string value) { Set("TinterName", value); }
        public void setStrDE1(string value) { Set("StrDE1", value); }
        public void setTinterNumber(string value) { Set("TinterNumber", value); }
        public void setTinterNum(string value) { Set("TinterNum", value); }
        public void setFilePath(string value) { Set("FilePath", value); }
        public void setColorTrackerMode(string value) { Set("ColorTrackerMode", value); }
        public void setBaseID(string value) { Set("BaseID", value); }
        public void setProduct0(string value) { Set("Product0", value); }
        public void setProduct1(string value) { Set("Product1", value); }
        public void setProduct2(string value) { Set("Product2", value); }
        public void setFormulaName(string value) { Set("FormulaName", value); }
        public void setFormulaNumber(string value) { Set("FormulaNumber", value); }
        public void setPaintSource(string value) { Set("PaintSource", value); }
        public void setColorSource(string value) { Set("ColorSource", value); }
        public void setTransactionID(string value) { Set("TransactionID", value); }
        public void setDisplayDataMode(string value) { Set("DisplayDataMode", value); }
        public void setCanVolume(string value) { Set("CanVolume", value); }
        public void setCanSize(string value) { Set("CanSize", value); }
        public void setBaseName(string value) { Set("BaseName", value); }
        public void setBarcode(string value) { Set("Barcode", value); }
        public void setFormulaCode(string value) { Set("FormulaCode", value); }
        public void setFormulaToDispenser(string value) { Set("FormulaToDispenser", value); }
        public void setConfigMajor(string value) { Set("ConfigMajor", value); }
        public void setConfigMinor(string value) { Set("ConfigMinor", value); }
        public void setConfigSubMinor(string value) { Set("ConfigSubMinor", value); }
        public void setConfigSubSubMinor(string value) { Set("ConfigSubSubMinor", value); }
        public void setMajorTitle(string value) { Set("MajorTitle", value); }
        public void setCustomerFirstName(string value) { Set("CustomerFirstName", value); }
        public void setCustomerLastName(string value) { Set("CustomerLastName", value); }
        public void setRgb(string value) { Set("Rgb", value); }
        public void setEffectiveShotSize(string value) { Set("EffectiveShotSize", value); }
        public void setProductLine(string value) { Set("ProductLine", value); }
        public void setDatabasePath(string value) { Set("DatabasePath", value); }
        public void setPath(string value) { Set("Path", value); }
        public void setMajorUnit(string value, int atLocation) { Set("MajorUnit", atLocation, value); }
        public void setMinorUnit(string value, int atLocation) { Set("MinorUnit", atLocation, value); }
        public void setSubMinorUnit(string value, int atLocation) { Set("SubMinorUnit", atLocation, value); }
        public void setSubSubMinorUnit(string value, int atLocation) { Set("SubSubMinorUnit", atLocation, value); }
        public void setColorantName(string value, int atLocation) { Set("ColorantName", atLocation, value); }
        public void setColorantOzAmount(string value, int atLocation) { Set("ColorantOzAmount", atLocation, value); }

        public event _IXRite_MR_TinterEvents_LowColorantEventHandler LowColorant;
        public event _IXRite_MR_TinterEvents_DispenserWarningEventHandler DispenserWarning;

        private void Set(string name, string value) { _fields[name] = value; }

        private void Set(string name, int index, string value)
        {
            SortedDictionary<int, string> values;
            if (!_indexedFields.TryGetValue(name, out values))
            {
                _indexedFields[name] = values = new SortedDictionary<int, string>();
            }
            values[index] = value;
        }

        /// <summary>Ounces of each named colorant of the formula, by its position.</summary>
        private Dictionary<string, double> FormulaAmounts()
        {
            var amounts = new Dictionary<string, double>();
            SortedDictionary<int, string> names, ounces;
            if (_indexedFields.TryGetValue("ColorantName", out names) && _indexedFields.TryGetValue("ColorantOzAmount", out ounces))
            {
                foreach (var name in names.Where(n => !string.IsNullOrEmpty(n.Value) && ounces.ContainsKey(n.Key)))
                {
                    amounts[name.Value] = double.Parse(ounces[name.Key], CultureInfo.InvariantCulture);
                }
            }
            return amounts;
        }

        private void Warn(string warning)
        {
            ErrorLog.Add(warning);
            DispenserWarning?.Invoke(warning);
        }
    }
}
