/*
 * Exposes the IDD Dispenser2 COM component through IDispenser2Wrapper, so callers work against
 * that interface rather than the COM class. Every method and property forwards straight to one
 * Dispenser2 instance created with the wrapper, adding no checks, retries or state of its own.
 * Notifications come back only through the events, each of which attaches or detaches the caller's
 * handler on the COM object's IDispenser2Events_Event source via ComAwareEventInfo. Because the
 * wrapper keeps nothing itself, any order of calls and any waiting for completion events is left
 * to the caller and the component.
 */
using System.Runtime.InteropServices;
using IDD;

namespace WombatLegacy.Tinters
{
    /// <summary>
    /// The class has no access modifier, so it is internal; outside this assembly it can only be
    /// used as an IDispenser2Wrapper handed out through that interface.
    /// </summary>
    class Dispenser2Wrapper : IDispenser2Wrapper
    {
        /// <summary>
        /// The COM object is created in a field initializer, so constructing the wrapper
        /// instantiates the component. If the class is not registered on the machine, construction
        /// throws a COMException. Nothing here releases the object explicitly.
        /// </summary>
        private readonly Dispenser2 _dispenser2 = new Dispenser2();

        /// <summary>
        /// The canister object comes straight from the component. The wrapper adds no range check,
        /// so an out-of-range index fails however Dispenser2 reports it.
        /// </summary>
        public Canister2 GetCanisterByIndex(int index)
        {
            return _dispenser2.GetCanisterByIndex(index);
        }

        /// <summary>
        /// Lookup by string id is likewise unchecked; an unknown id yields whatever Dispenser2
        /// returns or throws.
        /// </summary>
        public Canister2 GetCanisterById(string id)
        {
            return _dispenser2.GetCanisterById(id);
        }

        /// <summary>
        /// Forwarded immediately. The wrapper does not track which operation is running, so it
        /// cannot tell what Abort interrupts.
        /// </summary>
        public void Abort()
        {
            _dispenser2.Abort();
        }

        /// <summary>
        /// configFile is passed to the component as given, with no existence check here.
        /// </summary>
        public void StartInit(string configFile)
        {
            _dispenser2.StartInit(configFile);
        }

        /// <summary>
        /// userLevel is passed unchanged, and the bool result is the component's own.
        /// </summary>
        public bool ShowConfigEditor(int userLevel)
        {
            return _dispenser2.ShowConfigEditor(userLevel);
        }

        public void StartReset()
        {
            _dispenser2.StartReset();
        }

        public void StartDispense()
        {
            _dispenser2.StartDispense();
        }

        /// <summary>
        /// The canister id strings used here and by the refill and move methods are passed
        /// unchanged. They are never checked against CanisterCount or GetCanisterById.
        /// </summary>
        public void StartPurge(string canisterId)
        {
            _dispenser2.StartPurge(canisterId);
        }

        /// <summary>
        /// StartPurgeAll takes no id, unlike StartPurge; both are forwarded without looking at any
        /// canister state.
        /// </summary>
        public void StartPurgeAll()
        {
            _dispenser2.StartPurgeAll();
        }

        public void StartPurgeSmart()
        {
            _dispenser2.StartPurgeSmart();
        }

        /// <summary>
        /// Resets the timer for a single canister id; this wrapper offers no variant that covers
        /// all canisters at once.
        /// </summary>
        public void ResetSmartPurgeTimer(string canisterId)
        {
            _dispenser2.ResetSmartPurgeTimer(canisterId);
        }

        public void StartCleanNozzles()
        {
            _dispenser2.StartCleanNozzles();
        }

        /// <summary>
        /// The move commands take a canister id; the events named for them are
        /// OnMoveToFillPositionDone and OnMoveToCleaningPositionDone, subscribed separately below.
        /// </summary>
        public void StartMoveToFillPosition(string canisterId)
        {
            _dispenser2.StartMoveToFillPosition(canisterId);
        }

        public void StartMoveToCleaningPosition(string canisterId)
        {
            _dispenser2.StartMoveToCleaningPosition(canisterId);
        }

        /// <summary>
        /// Both toggles send a plain bool. The wrapper keeps no copy of the current setting, so it
        /// cannot report that setting back.
        /// </summary>
        public void SetAgitation(bool onOff)
        {
            _dispenser2.SetAgitation(onOff);
        }

        public void SetRecirculation(bool onOff)
        {
            _dispenser2.SetRecirculation(onOff);
        }

        /// <summary>
        /// Forwarded like the other commands. The wrapper object itself holds no shut-down flag, so
        /// later calls are still passed on to the component.
        /// </summary>
        public void StartShutdown()
        {
            _dispenser2.StartShutdown();
        }

        /// <summary>
        /// dialogId and button are raw ints handed on unchanged. The wrapper does not track which
        /// dialogs are open.
        /// </summary>
        public void SetDialogButtonPressed(int dialogId, int button)
        {
            _dispenser2.SetDialogButtonPressed(dialogId, button);
        }

        /// <summary>
        /// The nozzle state is a plain bool sent as is; no current state is cached here.
        /// </summary>
        public void SetNozzle(bool opened)
        {
            _dispenser2.SetNozzle(opened);
        }

        /// <summary>
        /// StartFinishRefill takes a canister id; the progress and done events named for it are
        /// separate subscriptions further down.
        /// </summary>
        public void StartFinishRefill(string canisterId)
        {
            _dispenser2.StartFinishRefill(canisterId);
        }

        /// <summary>
        /// StartPrepareDispense, StartDispense and StartFinishDispense are independent calls here;
        /// any order among them is enforced by the component, not by this class.
        /// </summary>
        public void StartPrepareDispense()
        {
            _dispenser2.StartPrepareDispense();
        }

        public void StartFinishDispense()
        {
            _dispenser2.StartFinishDispense();
        }

        /// <summary>
        /// Every event uses the same pattern. Each add or remove builds a new ComAwareEventInfo for
        /// the named member of IDispenser2Events_Event and attaches or detaches the handler on the
        /// COM object, so subscriptions live on the COM side and no handler list is kept here.
        /// </summary>
        public event IDispenser2Events_OnLogEntryEventHandler OnLogEntry
        {
            add
            {
                // The name string must match the interop event exactly. A misspelling still
                // compiles and fails only when a handler is added or removed.
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnLogEntry");
                eventInfo.AddEventHandler(_dispenser2, value);
            }

            remove
            {
                // Remove must be given the same handler that was added; otherwise the COM
                // subscription stays in place and the handler keeps being called.
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnLogEntry");
                eventInfo.RemoveEventHandler(_dispenser2, value);
            }
        }

        /// <summary>
        /// Events raised while no handler is attached are not stored by this wrapper. A handler
        /// must therefore be attached before the event is raised, and attaching after a Start call
        /// can miss an event that has already fired.
        /// </summary>
        public event IDispenser2Events_OnInitDoneEventHandler OnInitDone
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnInitDone");
                eventInfo.AddEventHandler(_dispenser2, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnInitDone");
                eventInfo.RemoveEventHandler(_dispenser2, value);
            }
        }

        public event IDispenser2Events_OnResetDoneEventHandler OnResetDone
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnResetDone");
                eventInfo.AddEventHandler(_dispenser2, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnResetDone");
                eventInfo.RemoveEventHandler(_dispenser2, value);
            }
        }

        /// <summary>
        /// Progress and done are separate members, so a caller following a dispense must subscribe
        /// to each one it needs.
        /// </summary>
        public event IDispenser2Events_OnDispenseProgressEventHandler OnDispenseProgress
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnDispenseProgress");
                eventInfo.AddEventHandler(_dispenser2, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnDispenseProgress");
                eventInfo.RemoveEventHandler(_dispenser2, value);
            }
        }

        public event IDispenser2Events_OnDispenseDoneEventHandler OnDispenseDone
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnDispenseDone");
                eventInfo.AddEventHandler(_dispenser2, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnDispenseDone");
                eventInfo.RemoveEventHandler(_dispenser2, value);
            }
        }

        /// <summary>
        /// Each purge command has its own done event name, and subscribing to one does not deliver
        /// the others.
        /// </summary>
        public event IDispenser2Events_OnPurgeDoneEventHandler OnPurgeDone
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnPurgeDone");
                eventInfo.AddEventHandler(_dispenser2, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnPurgeDone");
                eventInfo.RemoveEventHandler(_dispenser2, value);
            }
        }

        public event IDispenser2Events_OnPurgeAllDoneEventHandler OnPurgeAllDone
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnPurgeAllDone");
                eventInfo.AddEventHandler(_dispenser2, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnPurgeAllDone");
                eventInfo.RemoveEventHandler(_dispenser2, value);
            }
        }

        public event IDispenser2Events_OnPurgeSmartDoneEventHandler OnPurgeSmartDone
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnPurgeSmartDone");
                eventInfo.AddEventHandler(_dispenser2, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnPurgeSmartDone");
                eventInfo.RemoveEventHandler(_dispenser2, value);
            }
        }

        public event IDispenser2Events_OnCleanNozzlesDoneEventHandler OnCleanNozzlesDone
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnCleanNozzlesDone");
                eventInfo.AddEventHandler(_dispenser2, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnCleanNozzlesDone");
                eventInfo.RemoveEventHandler(_dispenser2, value);
            }
        }

        public event IDispenser2Events_OnMoveToFillPositionDoneEventHandler OnMoveToFillPositionDone
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnMoveToFillPositionDone");
                eventInfo.AddEventHandler(_dispenser2, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnMoveToFillPositionDone");
                eventInfo.RemoveEventHandler(_dispenser2, value);
            }
        }

        public event IDispenser2Events_OnMoveToCleaningPositionDoneEventHandler OnMoveToCleaningPositionDone
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnMoveToCleaningPositionDone");
                eventInfo.AddEventHandler(_dispenser2, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnMoveToCleaningPositionDone");
                eventInfo.RemoveEventHandler(_dispenser2, value);
            }
        }

        /// <summary>
        /// OnCanisterWarningLevel and OnCanisterEmpty are wired the same way. Their handler
        /// signatures come from the interop delegate types, not from this class.
        /// </summary>
        public event IDispenser2Events_OnCanisterWarningLevelEventHandler OnCanisterWarningLevel
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnCanisterWarningLevel");
                eventInfo.AddEventHandler(_dispenser2, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnCanisterWarningLevel");
                eventInfo.RemoveEventHandler(_dispenser2, value);
            }
        }

        public event IDispenser2Events_OnCanisterEmptyEventHandler OnCanisterEmpty
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnCanisterEmpty");
                eventInfo.AddEventHandler(_dispenser2, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnCanisterEmpty");
                eventInfo.RemoveEventHandler(_dispenser2, value);
            }
        }

        public event IDispenser2Events_OnShutdownDoneEventHandler OnShutdownDone
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnShutdownDone");
                eventInfo.AddEventHandler(_dispenser2, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnShutdownDone");
                eventInfo.RemoveEventHandler(_dispenser2, value);
            }
        }

        /// <summary>
        /// OnDialogShow and OnDialogClose relate to SetDialogButtonPressed only through the
        /// component; nothing in the wrapper links them.
        /// </summary>
        public event IDispenser2Events_OnDialogShowEventHandler OnDialogShow
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnDialogShow");
                eventInfo.AddEventHandler(_dispenser2, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnDialogShow");
                eventInfo.RemoveEventHandler(_dispenser2, value);
            }
        }

        public event IDispenser2Events_OnDialogCloseEventHandler OnDialogClose
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnDialogClose");
                eventInfo.AddEventHandler(_dispenser2, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnDialogClose");
                eventInfo.RemoveEventHandler(_dispenser2, value);
            }
        }

        public event IDispenser2Events_OnPurgeProgressEventHandler OnPurgeProgress
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnPurgeProgress");
                eventInfo.AddEventHandler(_dispenser2, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnPurgeProgress");
                eventInfo.RemoveEventHandler(_dispenser2, value);
            }
        }

        public event IDispenser2Events_OnFinishRefillProgressEventHandler OnFinishRefillProgress
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnFinishRefillProgress");
                eventInfo.AddEventHandler(_dispenser2, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnFinishRefillProgress");
                eventInfo.RemoveEventHandler(_dispenser2, value);
            }
        }

        public event IDispenser2Events_OnFinishRefillDoneEventHandler OnFinishRefillDone
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnFinishRefillDone");
                eventInfo.AddEventHandler(_dispenser2, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnFinishRefillDone");
                eventInfo.RemoveEventHandler(_dispenser2, value);
            }
        }

        /// <summary>
        /// The prepare and finish dispense steps each raise progress and done events under separate
        /// names, and all four need their own subscriptions.
        /// </summary>
        public event IDispenser2Events_OnPrepareDispenseProgressEventHandler OnPrepareDispenseProgress
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnPrepareDispenseProgress");
                eventInfo.AddEventHandler(_dispenser2, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnPrepareDispenseProgress");
                eventInfo.RemoveEventHandler(_dispenser2, value);
            }
        }

        public event IDispenser2Events_OnPrepareDispenseDoneEventHandler OnPrepareDispenseDone
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnPrepareDispenseDone");
                eventInfo.AddEventHandler(_dispenser2, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnPrepareDispenseDone");
                eventInfo.RemoveEventHandler(_dispenser2, value);
            }
        }

        public event IDispenser2Events_OnFinishDispenseProgressEventHandler OnFinishDispenseProgress
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnFinishDispenseProgress");
                eventInfo.AddEventHandler(_dispenser2, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnFinishDispenseProgress");
                eventInfo.RemoveEventHandler(_dispenser2, value);
            }
        }

        /// <summary>
        /// This is the last event accessor. Because each event repeats the pattern, a new event
        /// needs its own add and remove blocks with the matching name string.
        /// </summary>
        public event IDispenser2Events_OnFinishDispenseDoneEventHandler OnFinishDispenseDone
        {
            add
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnFinishDispenseDone");
                eventInfo.AddEventHandler(_dispenser2, value);
            }

            remove
            {
                var eventInfo = new ComAwareEventInfo(typeof(IDispenser2Events_Event), "OnFinishDispenseDone");
                eventInfo.RemoveEventHandler(_dispenser2, value);
            }
        }


        /// <summary>
        /// Each property read goes to the COM object every time, so the values reflect the
        /// component at that moment rather than a snapshot held here.
        /// </summary>
        public string Id { get { return _dispenser2.Id; } }
        public string DispenserType { get { return _dispenser2.DispenserType; } }
        public string SerialCode { get { return _dispenser2.SerialCode; } }
        /// <summary>
        /// IsInitialized is also read live, and nothing in this class waits for it to become true.
        /// </summary>
        public bool IsInitialized { get { return _dispenser2.IsInitialized; } }
        public DispenseJob2 DispenseJob { get { return _dispenser2.DispenseJob; } }
        public TCanState CanState { get { return _dispenser2.CanState; } }
        /// <summary>
        /// The wrapper does not use CanisterCount to check the indexes passed to
        /// GetCanisterByIndex.
        /// </summary>
        public int CanisterCount { get { return _dispenser2.CanisterCount; } }
        /// <summary>
        /// LocaleID is the only property with a setter, and it writes straight through to the
        /// component.
        /// </summary>
        public int LocaleID { get { return _dispenser2.LocaleID; } set { _dispenser2.LocaleID = value; } }
    }
}
