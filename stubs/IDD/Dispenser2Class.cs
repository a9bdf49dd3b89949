// Stand-in for the IDD dispenser (a device behind COM; Mono has no COM). It is the class that
// `new Dispenser2()` creates. It keeps the machine's state (initialised, canisters and their
// levels, nozzle, agitation, the current job) and raises the events Dispenser2Wrapper listens to,
// synchronously, when each Start* operation ends. The configuration file given to StartInit lists
// one canister a line: `id,level[,warningLevel]` (litres).
namespace IDD
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class Dispenser2Class : Dispenser2
    {
        private readonly List<Canister2Class> _canisters = new List<Canister2Class>();
        private readonly DispenseJob2Class _job = new DispenseJob2Class();

        public string Id { get; private set; } = "";
        public string DispenserType { get { return "IDD"; } }
        public string SerialCode { get; private set; } = "";
        public bool IsInitialized { get; private set; }
        public DispenseJob2 DispenseJob { get { return _job; } }
        public TCanState CanState { get; set; } = TCanState.CanPresent;
        public int CanisterCount { get { return _canisters.Count; } }
        public int LocaleID { get; set; }
        public bool Agitation { get; private set; }
        public bool Recirculation { get; private set; }
        public bool NozzleOpen { get; private set; }
        public string Position { get; private set; } = "";

        public Canister2 GetCanisterByIndex(int index) { return _canisters[index]; }

        public Canister2 GetCanisterById(string id)
        {
            return _canisters.FirstOrDefault(c => c.ComponentId == id);
        }

        public void Abort() { _job.Clear(); Log("Abort"); }

        public void StartInit(string configFile)
        {
            _canisters.Clear();
            IsInitialized = false;
            if (!File.Exists(configFile))
            {
                OnInitDone?.Invoke(1, "Configuration file not found: " + configFile);
                return;
            }
            foreach (var line in File.ReadAllLines(configFile).Where(l => l.Trim().Length > 0))
            {
                var parts = line.Split(',');
                _canisters.Add(new Canister2Class(parts[0].Trim(), double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture),
                    parts.Length > 2 ? double.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture) : 0));
            }
            Id = Path.GetFileNameWithoutExtension(configFile);
            SerialCode = Id;
            IsInitialized = true;
            Log("Init " + configFile);
            OnInitDone?.Invoke(0, "");
        }

        public bool ShowConfigEditor(int userLevel) { Log("Config editor, user level " + userLevel); return IsInitialized; }

        public void StartReset() { _job.Clear(); OnResetDone?.Invoke(Ready(), ReadyText()); }

        public void StartPrepareDispense()
        {
            OnPrepareDispenseProgress?.Invoke(100);
            OnPrepareDispenseDone?.Invoke(Ready(), ReadyText());
        }

        public void StartDispense()
        {
            if (Ready() != 0) { OnDispenseDone?.Invoke(Ready(), ReadyText()); return; }
            var items = _job.Items.ToList();
            for (int i = 0; i < items.Count; i++)
            {
                var canister = (Canister2Class)GetCanisterById(items[i].Key);
                if (canister == null || canister.Level < items[i].Value)
                {
                    if (canister != null) OnCanisterEmpty?.Invoke(canister.ComponentId);
                    OnDispenseDone?.Invoke(2, "Not enough colorant in canister " + items[i].Key);
                    return;
                }
                canister.Level -= items[i].Value;
                OnDispenseProgress?.Invoke(100.0 * (i + 1) / items.Count);
                CheckLevel(canister);
            }
            _job.Clear();
            OnDispenseDone?.Invoke(0, "");
        }

        public void StartFinishDispense()
        {
            OnFinishDispenseProgress?.Invoke(100);
            OnFinishDispenseDone?.Invoke(Ready(), ReadyText());
        }

        public void StartPurge(string canisterId)
        {
            var canister = (Canister2Class)GetCanisterById(canisterId);
            if (canister == null) { OnPurgeDone?.Invoke(3, "Unknown canister " + canisterId); return; }
            Purge(canister);
            OnPurgeDone?.Invoke(Ready(), ReadyText());
        }

        public void StartPurgeAll()
        {
            foreach (var canister in _canisters) Purge(canister);
            OnPurgeAllDone?.Invoke(Ready(), ReadyText());
        }

        public void StartPurgeSmart()
        {
            foreach (var canister in _canisters.Where(c => c.PurgeDue)) Purge(canister);
            OnPurgeSmartDone?.Invoke(Ready(), ReadyText());
        }

        public void ResetSmartPurgeTimer(string canisterId)
        {
            var canister = (Canister2Class)GetCanisterById(canisterId);
            if (canister != null) canister.PurgeDue = false;
        }

        public void StartCleanNozzles() { Log("Clean nozzles"); OnCleanNozzlesDone?.Invoke(Ready(), ReadyText()); }

        public void StartMoveToFillPosition(string canisterId)
        {
            Position = "fill:" + canisterId;
            OnMoveToFillPositionDone?.Invoke(Ready(), ReadyText());
        }

        public void StartMoveToCleaningPosition(string canisterId)
        {
            Position = "clean:" + canisterId;
            OnMoveToCleaningPositionDone?.Invoke(Ready(), ReadyText());
        }

        public void StartFinishRefill(string canisterId)
        {
            var canister = (Canister2Class)GetCanisterById(canisterId);
            OnFinishRefillProgress?.Invoke(canisterId, TActionCode.ActionAgitate, 100);
            OnFinishRefillDone?.Invoke(canister == null ? 3 : 0, canister == null ? "Unknown canister " + canisterId : "");
        }

        public void SetAgitation(bool onOff) { Agitation = onOff; }
        public void SetRecirculation(bool onOff) { Recirculation = onOff; }
        public void SetNozzle(bool opened) { NozzleOpen = opened; }

        public void StartShutdown()
        {
            IsInitialized = false;
            OnShutdownDone?.Invoke(0, "");
        }

        public void SetDialogButtonPressed(int dialogId, int button)
        {
            OnDialogClose?.Invoke(dialogId);
        }

        /// <summary>Amount the line purge takes from a canister (litres).</summary>
        public const double PurgeAmount = 0.001;

        private void Purge(Canister2Class canister)
        {
            canister.Level = Math.Max(0, canister.Level - PurgeAmount);
            canister.PurgeDue = false;
            OnPurgeProgress?.Invoke(canister.ComponentId, TActionCode.ActionLinePurge, 100);
            CheckLevel(canister);
        }

        private void CheckLevel(Canister2Class canister)
        {
            if (canister.Level <= 0) OnCanisterEmpty?.Invoke(canister.ComponentId);
            else if (canister.Level <= canister.WarningLevel) OnCanisterWarningLevel?.Invoke(canister.ComponentId, canister.Level, TAmountUnit.unitLiter);
        }

        private int Ready() { return IsInitialized ? 0 : 1; }
        private string ReadyText() { return IsInitialized ? "" : "Dispenser not initialized"; }
        private void Log(string text) { OnLogEntry?.Invoke(text); }

        public event IDispenser2Events_OnLogEntryEventHandler OnLogEntry;
        public event IDispenser2Events_OnInitDoneEventHandler OnInitDone;
        public event IDispenser2Events_OnResetDoneEventHandler OnResetDone;
        public event IDispenser2Events_OnDispenseProgressEventHandler OnDispenseProgress;
        public event IDispenser2Events_OnDispenseDoneEventHandler OnDispenseDone;
        public event IDispenser2Events_OnPurgeDoneEventHandler OnPurgeDone;
        public event IDispenser2Events_OnPurgeAllDoneEventHandler OnPurgeAllDone;
        public event IDispenser2Events_OnPurgeSmartDoneEventHandler OnPurgeSmartDone;
        public event IDispenser2Events_OnCleanNozzlesDoneEventHandler OnCleanNozzlesDone;
        public event IDispenser2Events_OnMoveToFillPositionDoneEventHandler OnMoveToFillPositionDone;
        public event IDispenser2Events_OnMoveToCleaningPositionDoneEventHandler OnMoveToCleaningPositionDone;
        public event IDispenser2Events_OnCanisterWarningLevelEventHandler OnCanisterWarningLevel;
        public event IDispenser2Events_OnCanisterEmptyEventHandler OnCanisterEmpty;
        public event IDispenser2Events_OnShutdownDoneEventHandler OnShutdownDone;
        public event IDispenser2Events_OnDialogShowEventHandler OnDialogShow;
        public event IDispenser2Events_OnDialogCloseEventHandler OnDialogClose;
        public event IDispenser2Events_OnPurgeProgressEventHandler OnPurgeProgress;
        public event IDispenser2Events_OnFinishRefillProgressEventHandler OnFinishRefillProgress;
        public event IDispenser2Events_OnFinishRefillDoneEventHandler OnFinishRefillDone;
        public event IDispenser2Events_OnPrepareDispenseProgressEventHandler OnPrepareDispenseProgress;
        public event IDispenser2Events_OnPrepareDispenseDoneEventHandler OnPrepareDispenseDone;
        public event IDispenser2Events_OnFinishDispenseProgressEventHandler OnFinishDispenseProgress;
        public event IDispenser2Events_OnFinishDispenseDoneEventHandler OnFinishDispenseDone;
    }

    /// <summary>Stand-in canister: its id, level and warning level (litres).</summary>
    public class Canister2Class : Canister2
    {
        public Canister2Class(string id, double level, double warningLevel)
        {
            ComponentId = id;
            Level = level;
            WarningLevel = warningLevel;
        }

        public string ComponentId { get; }
        public double Level { get; set; }
        public double WarningLevel { get; }
        public bool PurgeDue { get; set; } = true;
    }

    /// <summary>Stand-in dispense job: colorant amounts (litres) by canister id, in order.</summary>
    public class DispenseJob2Class : DispenseJob2
    {
        private readonly List<KeyValuePair<string, double>> _items = new List<KeyValuePair<string, double>>();

        public IEnumerable<KeyValuePair<string, double>> Items { get { return _items; } }

        public void Add(string canisterId, double amount) { _items.Add(new KeyValuePair<string, double>(canisterId, amount)); }

        public void Clear() { _items.Clear(); }
    }
}
