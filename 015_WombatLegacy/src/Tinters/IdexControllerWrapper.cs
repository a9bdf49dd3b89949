/*
 * Forwards dispenser properties, methods and events to one IDispenser2Wrapper. That wrapper is
 * obtained from the replaceable static CreateDispenser2Wrapper factory when each instance is
 * constructed. Every event's add and remove accessors subscribe directly on the inner wrapper, so
 * no handler list is kept here. Beyond pure forwarding, the class adds two config-editor calls
 * pinned to fixed user levels and a canister lookup by component id that scans canisters by index.
 */
using System;

namespace WombatLegacy.Tinters
{
    /// <summary>
    /// Custom wrapper for IDispenser2 interface
    /// </summary>
    public class IdexControllerWrapper : IIdexControllerWrapper
    {
        /// <summary>
        /// User level passed to ShowConfigEditor by ShowConfigEditorSafe.
        /// </summary>
        const int UserLevelSafe = 10;
        /// <summary>
        /// User level passed to ShowConfigEditor by ShowConfigEditorUnrestricted.
        /// </summary>
        const int UserLevelUnrestricted = 0;

        /// <summary>
        /// Handler method for creating IDispenser2 type object.
        /// This is used for mocking purposes. Default it to create the Dispenser2 object.
        /// </summary>
        public static CreateDispenser2WrapperHandler CreateDispenser2Wrapper =
            () => new Dispenser2Wrapper();

        /// <summary>
        /// A field initializer runs once per construction. The factory must therefore be replaced
        /// before an instance is created; replacing it later affects only instances created
        /// afterwards.
        /// </summary>
        private readonly IDispenser2Wrapper _dispenser2 = CreateDispenser2Wrapper();

        #region Properties Exposed by the Dispenser2Class
        /// <summary>
        /// Read through on every access, so it reflects the inner wrapper's current state after
        /// StartInit.
        /// </summary>
        public bool IsInitialized { get { return _dispenser2.IsInitialized; } }

        #endregion

        #region Methods exposed by the Dispenser2Class

        /// <summary>
        /// Abort() method.
        /// </summary>
        public void Abort()
        {
            // Forwarded as is; nothing here checks whether the dispenser is initialized or busy.
            _dispenser2.Abort();
        }

        #region Events Exposed by the Dispenser2Class

        /// <summary>
        /// Event Handler Delegate for OnLogEntry()
        /// </summary>
        public event IDD.IDispenser2Events_OnLogEntryEventHandler OnLogEntry
        {
            // The delegate is attached to the inner wrapper's event, and that wrapper raises it;
            // every event below follows the same pattern.
            add { _dispenser2.OnLogEntry += value; }
            // Removal must pass the same delegate instance that was added, since it is removed
            // from the inner wrapper's event.
            remove { _dispenser2.OnLogEntry -= value; }
        }

        /// <summary>
        /// Event Handler Delegate for OnInitDone()
        /// </summary>
        public event IDD.IDispenser2Events_OnInitDoneEventHandler OnInitDone
        {
            add { _dispenser2.OnInitDone += value; }
            remove { _dispenser2.OnInitDone -= value; }
        }

        /// <summary>
        /// Event Handler Delegate for OnResetDone()
        /// </summary>
        public event IDD.IDispenser2Events_OnResetDoneEventHandler OnResetDone
        {
            add { _dispenser2.OnResetDone += value; }
            remove { _dispenser2.OnResetDone -= value; }
        }

        /// <summary>
        /// Event Handler Delegate for OnDispenseProgress()
        /// </summary>
        public event IDD.IDispenser2Events_OnDispenseProgressEventHandler OnDispenseProgress
        {
            // Progress handlers are invoked by the inner wrapper, so they run on whatever thread
            // it raises events on.
            add { _dispenser2.OnDispenseProgress += value; }
            remove { _dispenser2.OnDispenseProgress -= value; }
        }

        /// <summary>
        /// Event Handler Delegate for OnPurgeDone()
        /// </summary>
        public event IDD.IDispenser2Events_OnPurgeDoneEventHandler OnPurgeDone
        {
            add { _dispenser2.OnPurgeDone += value; }
            remove { _dispenser2.OnPurgeDone -= value; }
        }

        /// <summary>
        /// Event Handler Delegate for OnDispenseDone()
        /// </summary>
        public event IDD.IDispenser2Events_OnDispenseDoneEventHandler OnDispenseDone
        {
            add { _dispenser2.OnDispenseDone += value; }
            remove { _dispenser2.OnDispenseDone -= value; }
        }

        /// <summary>
        /// Event Handler Delegate for OnPurgeAllDone()
        /// </summary>
        public event IDD.IDispenser2Events_OnPurgeAllDoneEventHandler OnPurgeAllDone
        {
            add { _dispenser2.OnPurgeAllDone += value; }
            remove { _dispenser2.OnPurgeAllDone -= value; }
        }

        /// <summary>
        /// Event Handler Delegate for OnPurgeSmartDone()
        /// </summary>
        public event IDD.IDispenser2Events_OnPurgeSmartDoneEventHandler OnPurgeSmartDone
        {
            add { _dispenser2.OnPurgeSmartDone += value; }
            remove { _dispenser2.OnPurgeSmartDone -= value; }
        }

        /// <summary>
        /// Event Handler Delegate for OnCleanNozzlesDone()
        /// </summary>
        public event IDD.IDispenser2Events_OnCleanNozzlesDoneEventHandler OnCleanNozzlesDone
        {
            add { _dispenser2.OnCleanNozzlesDone += value; }
            remove { _dispenser2.OnCleanNozzlesDone -= value; }
        }

        /// <summary>
        /// Event Handler Delegate for OnMoveToFillPositionDone()
        /// </summary>
        public event IDD.IDispenser2Events_OnMoveToFillPositionDoneEventHandler OnMoveToFillPositionDone
        {
            add { _dispenser2.OnMoveToFillPositionDone += value; }
            remove { _dispenser2.OnMoveToFillPositionDone -= value; }
        }

        /// <summary>
        /// Event Handler Delegate for OnMoveToCleaningPositionDone()
        /// </summary>
        public event IDD.IDispenser2Events_OnMoveToCleaningPositionDoneEventHandler OnMoveToCleaningPositionDone
        {
            add { _dispenser2.OnMoveToCleaningPositionDone += value; }
            remove { _dispenser2.OnMoveToCleaningPositionDone -= value; }
        }

        /// <summary>
        /// Event Handler Delegate for OnCanisterWarningLevel()
        /// </summary>
        public event IDD.IDispenser2Events_OnCanisterWarningLevelEventHandler OnCanisterWarningLevel
        {
            // Subscription goes straight to the inner wrapper; this class neither filters nor
            // raises these notifications itself.
            add { _dispenser2.OnCanisterWarningLevel += value; }
            remove { _dispenser2.OnCanisterWarningLevel -= value; }
        }

        /// <summary>
        /// Event Handler Delegate for OnCanisterEmpty()
        /// </summary>
        public event IDD.IDispenser2Events_OnCanisterEmptyEventHandler OnCanisterEmpty
        {
            add { _dispenser2.OnCanisterEmpty += value; }
            remove { _dispenser2.OnCanisterEmpty -= value; }
        }

        /// <summary>
        /// Event Handler Delegate for OnShutdownDone()
        /// </summary>
        public event IDD.IDispenser2Events_OnShutdownDoneEventHandler OnShutdownDone
        {
            add { _dispenser2.OnShutdownDone += value; }
            remove { _dispenser2.OnShutdownDone -= value; }
        }

        /// <summary>
        /// Event Handler Delegate for OnDialogShow()
        /// </summary>
        public event IDD.IDispenser2Events_OnDialogShowEventHandler OnDialogShow
        {
            // Handlers receive dialog notifications from the inner wrapper; SetDialogButtonPressed
            // is the call that sends a button choice back.
            add { _dispenser2.OnDialogShow += value; }
            remove { _dispenser2.OnDialogShow -= value; }
        }

        /// <summary>
        /// Event Handler Delegate for OnDialogClose()
        /// </summary>
        public event IDD.IDispenser2Events_OnDialogCloseEventHandler OnDialogClose
        {
            add { _dispenser2.OnDialogClose += value; }
            remove { _dispenser2.OnDialogClose -= value; }
        }

        /// <summary>
        /// Event Handler Delegate for OnPurgeProgress()
        /// </summary>
        public event IDD.IDispenser2Events_OnPurgeProgressEventHandler OnPurgeProgress
        {
            add { _dispenser2.OnPurgeProgress += value; }
            remove { _dispenser2.OnPurgeProgress -= value; }
        }

        /// <summary>
        /// Event Handler Delegate for OnFinishRefillProgress()
        /// </summary>
        public event IDD.IDispenser2Events_OnFinishRefillProgressEventHandler OnFinishRefillProgress
        {
            add { _dispenser2.OnFinishRefillProgress += value; }
            remove { _dispenser2.OnFinishRefillProgress -= value; }
        }

        /// <summary>
        /// Event Handler Delegate for OnFinishRefillDone()
        /// </summary>
        public event IDD.IDispenser2Events_OnFinishRefillDoneEventHandler OnFinishRefillDone
        {
            add { _dispenser2.OnFinishRefillDone += value; }
            remove { _dispenser2.OnFinishRefillDone -= value; }
        }

        /// <summary>
        /// Event Handler Delegate for OnPrepareDispenseProgress()
        /// </summary>
        public event IDD.IDispenser2Events_OnPrepareDispenseProgressEventHandler OnPrepareDispenseProgress
        {
            add { _dispenser2.OnPrepareDispenseProgress += value; }
            remove { _dispenser2.OnPrepareDispenseProgress -= value; }
        }

        /// <summary>
        /// Event Handler Delegate for OnPrepareDispenseDone()
        /// </summary>
        public event IDD.IDispenser2Events_OnPrepareDispenseDoneEventHandler OnPrepareDispenseDone
        {
            add { _dispenser2.OnPrepareDispenseDone += value; }
            remove { _dispenser2.OnPrepareDispenseDone -= value; }
        }

        /// <summary>
        /// Event Handler Delegate for OnFinishDispenseProgress()
        /// </summary>
        public event IDD.IDispenser2Events_OnFinishDispenseProgressEventHandler OnFinishDispenseProgress
        {
            add { _dispenser2.OnFinishDispenseProgress += value; }
            remove { _dispenser2.OnFinishDispenseProgress -= value; }
        }

        /// <summary>
        /// Event Handler Delegate for OnFinishDispenseDone()
        /// </summary>
        public event IDD.IDispenser2Events_OnFinishDispenseDoneEventHandler OnFinishDispenseDone
        {
            add { _dispenser2.OnFinishDispenseDone += value; }
            remove { _dispenser2.OnFinishDispenseDone -= value; }
        }

        #endregion

        /// <summary>
        /// Forwarded without checking IsInitialized or the current job.
        /// </summary>
        public void StartDispense()
        {
            _dispenser2.StartDispense();
        }

        /// <summary>
        /// The flag is passed unchanged.
        /// </summary>
        public void SetRecirculation(bool onOff)
        {
            _dispenser2.SetRecirculation(onOff);
        }

        /// <summary>
        /// Reads DispenseJob from the inner wrapper on each call rather than caching it, so callers
        /// get whatever job it holds at that moment.
        /// </summary>
        public IDD.IDispenseJob2 GetJob()
        {
            return _dispenser2.DispenseJob;
        }

        /// <summary>
        /// Read through on each access; no value is stored here.
        /// </summary>
        public IDD.TCanState CanState
        {
            get { return _dispenser2.CanState; }
        }

        /// <summary>
        /// The flag is passed unchanged.
        /// </summary>
        public void SetAgitation(bool onOff)
        {
            _dispenser2.SetAgitation(onOff);
        }

        /// <summary>
        /// Forwarded without any state check.
        /// </summary>
        public void StartShutdown()
        {
            _dispenser2.StartShutdown();
        }

        /// <summary>
        /// Forwarded without any state check.
        /// </summary>
        public void StartReset()
        {
            _dispenser2.StartReset();
        }

        /// <summary>
        /// Forwarded without any state check.
        /// </summary>
        public void StartPurgeSmart()
        {
            _dispenser2.StartPurgeSmart();
        }

        /// <summary>
        /// The canister id is passed unchanged, with no lookup or validation here.
        /// </summary>
        public void ResetSmartPurgeTimer(string canisterId)
        {
            _dispenser2.ResetSmartPurgeTimer(canisterId);
        }
        /// <summary>
        /// The file name is passed unchanged; IsInitialized reports the result through the inner
        /// wrapper.
        /// </summary>
        public void StartInit(string iniFileName)
        {
            _dispenser2.StartInit(iniFileName);
        }

        /// <summary>
        /// Passes user level 10 and returns whatever the inner wrapper returns.
        /// </summary>
        public bool ShowConfigEditorSafe()
        {
            return _dispenser2.ShowConfigEditor(UserLevelSafe);
        }

        /// <summary>
        /// Passes user level 0 and returns whatever the inner wrapper returns.
        /// </summary>
        public bool ShowConfigEditorUnrestricted()
        {
            return _dispenser2.ShowConfigEditor(UserLevelUnrestricted);
        }

        /// <summary>
        /// Maps to the inner StartPurge with the id unchanged.
        /// </summary>
        public void Purge(string canisterID)
        {
            _dispenser2.StartPurge(canisterID);
        }

        /// <summary>
        /// Maps to the inner StartPurgeAll.
        /// </summary>
        public void PurgeAll()
        {
            _dispenser2.StartPurgeAll();
        }

        /// <summary>
        /// Both numbers are passed through unchanged.
        /// </summary>
        public void SetDialogButtonPressed(int dialogId, int button)
        {
            _dispenser2.SetDialogButtonPressed(dialogId, button);
        }

        #endregion

        /// <summary>
        /// Read from the inner wrapper on each access, so it always reflects the current count.
        /// </summary>
        public int CanisterCount
        {
            get { return _dispenser2.CanisterCount; }
        }

        /// <summary>
        /// The index is not range-checked here; the inner wrapper decides what happens out of
        /// range.
        /// </summary>
        public IDD.Canister2 GetCanisterByIndex(int index)
        {
            return _dispenser2.GetCanisterByIndex(index);
        }

        /// <summary>
        /// Scans indices 0 to CanisterCount-1 in order and returns the first canister whose
        /// ComponentId Equals the id. It returns null when none match, including when there are no
        /// canisters.
        /// </summary>
        public IDD.Canister2 GetCanisterById(string id)
        {
            for (int i = 0; i < _dispenser2.CanisterCount; i++)
            {
                var can = _dispenser2.GetCanisterByIndex(i);
                if (can.ComponentId.Equals(id))
                {
                    return can;
                }
            }

            return null;
        }

        /// <summary>
        /// Forwarded without any state check.
        /// </summary>
        public void StartCleanNozzles()
        {
            _dispenser2.StartCleanNozzles();
        }
    }
}
