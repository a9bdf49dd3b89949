/*
 * Declares the COM interop types of the IDD colorant dispenser: its default interface with
 * commands and state, the dispatch event interface with one delegate per raised event, and the
 * canister and dispense job types it returns. Most work is asynchronous. A Start* call returns at
 * once, and the dispenser later reports progress through a matching event and completion through a
 * Done event with an ErrorCode and ErrorText. Each coclass-style interface repeats the GUID of the
 * interface it extends, so an object of that class can be used through either type. Dispenser2
 * combines IDispenser2 with IDispenser2Events_Event.
 */
namespace IDD {
    using System.Runtime.InteropServices;

    // Interop declarations of the IDD dispenser component that the wrappers call and the tree lacked.
    // The type library is not in the tree: IIDs below other than the library scope are derived from
    // the scope and the type name, and the event signatures not present elsewhere follow the two that
    // are (OnDialogClose, OnFinishRefillProgress) and the enums the library embeds (TAmountUnit for
    // levels, TMessageIcon for dialogs). Building against the registered component needs its own.

    /// <summary>
    /// Dispatch source interface of the dispenser's events, one DispId per event in the order of
    /// IDispenser2Events_Event.
    /// </summary>
    [ComImport()]
    [Guid("2F97B38E-2523-5775-A8B4-042055A5F101")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDispenser2Events {
        /// <summary>
        /// Over IDispatch the dispenser calls sink methods by DispId, so each number must match the
        /// one the component raises. Renumbering or swapping them sends events to the wrong handler
        /// or drops them.
        /// </summary>
        [DispId(1)]
        void OnLogEntry([In] [MarshalAs(UnmanagedType.BStr)] string Text);

        [DispId(2)]
        void OnInitDone([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

        [DispId(3)]
        void OnResetDone([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

        /// <summary>
        /// Progress arrives as a double percentage; the end of the dispense comes separately
        /// through OnDispenseDone.
        /// </summary>
        [DispId(4)]
        void OnDispenseProgress([In] double ProgressPercentage);

        [DispId(5)]
        void OnDispenseDone([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

        [DispId(6)]
        void OnPurgeDone([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

        [DispId(7)]
        void OnPurgeAllDone([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

        [DispId(8)]
        void OnPurgeSmartDone([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

        [DispId(9)]
        void OnCleanNozzlesDone([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

        [DispId(10)]
        void OnMoveToFillPositionDone([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

        [DispId(11)]
        void OnMoveToCleaningPositionDone([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

        /// <summary>
        /// Level is in the unit given by Unit, so a handler needs both values to read it correctly.
        /// </summary>
        [DispId(12)]
        void OnCanisterWarningLevel([In] [MarshalAs(UnmanagedType.BStr)] string CanisterId, [In] double Level, [In] TAmountUnit Unit);

        /// <summary>
        /// Carries only the canister id, with no level or unit.
        /// </summary>
        [DispId(13)]
        void OnCanisterEmpty([In] [MarshalAs(UnmanagedType.BStr)] string CanisterId);

        [DispId(14)]
        void OnShutdownDone([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

        /// <summary>
        /// DialogId ties this event to OnDialogClose and to IDispenser2.SetDialogButtonPressed,
        /// which sends the pressed button back; Buttons is a plain int.
        /// </summary>
        [DispId(15)]
        void OnDialogShow([In] int DialogId, [In] [MarshalAs(UnmanagedType.BStr)] string Text, [In] TMessageIcon Icon, [In] int Buttons);

        [DispId(16)]
        void OnDialogClose([In] int DialogId);

        /// <summary>
        /// Unlike the dispense progress events, purge and refill progress also carry the canister
        /// id and a TActionCode.
        /// </summary>
        [DispId(17)]
        void OnPurgeProgress([In] [MarshalAs(UnmanagedType.BStr)] string CanisterId, [In] TActionCode ActionCode, [In] double ProgressPercentage);

        [DispId(18)]
        void OnFinishRefillProgress([In] [MarshalAs(UnmanagedType.BStr)] string CanisterId, [In] TActionCode ActionCode, [In] double ProgressPercentage);

        [DispId(19)]
        void OnFinishRefillDone([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

        [DispId(20)]
        void OnPrepareDispenseProgress([In] double ProgressPercentage);

        [DispId(21)]
        void OnPrepareDispenseDone([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

        [DispId(22)]
        void OnFinishDispenseProgress([In] double ProgressPercentage);

        [DispId(23)]
        void OnFinishDispenseDone([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);
    }

    /// <summary>
    /// Each delegate must keep the same parameters as its IDispenser2Events method, including the
    /// BStr marshalling of strings, or event binding fails.
    /// </summary>
    public delegate void IDispenser2Events_OnLogEntryEventHandler([In] [MarshalAs(UnmanagedType.BStr)] string Text);

    public delegate void IDispenser2Events_OnInitDoneEventHandler([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

    public delegate void IDispenser2Events_OnResetDoneEventHandler([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

    public delegate void IDispenser2Events_OnDispenseProgressEventHandler([In] double ProgressPercentage);

    public delegate void IDispenser2Events_OnDispenseDoneEventHandler([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

    public delegate void IDispenser2Events_OnPurgeDoneEventHandler([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

    public delegate void IDispenser2Events_OnPurgeAllDoneEventHandler([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

    public delegate void IDispenser2Events_OnPurgeSmartDoneEventHandler([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

    public delegate void IDispenser2Events_OnCleanNozzlesDoneEventHandler([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

    public delegate void IDispenser2Events_OnMoveToFillPositionDoneEventHandler([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

    public delegate void IDispenser2Events_OnMoveToCleaningPositionDoneEventHandler([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

    /// <summary>
    /// Same three parameters as the event, so the level and its unit reach the handler together.
    /// </summary>
    public delegate void IDispenser2Events_OnCanisterWarningLevelEventHandler([In] [MarshalAs(UnmanagedType.BStr)] string CanisterId, [In] double Level, [In] TAmountUnit Unit);

    public delegate void IDispenser2Events_OnCanisterEmptyEventHandler([In] [MarshalAs(UnmanagedType.BStr)] string CanisterId);

    public delegate void IDispenser2Events_OnShutdownDoneEventHandler([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

    public delegate void IDispenser2Events_OnDialogShowEventHandler([In] int DialogId, [In] [MarshalAs(UnmanagedType.BStr)] string Text, [In] TMessageIcon Icon, [In] int Buttons);

    public delegate void IDispenser2Events_OnPurgeProgressEventHandler([In] [MarshalAs(UnmanagedType.BStr)] string CanisterId, [In] TActionCode ActionCode, [In] double ProgressPercentage);

    public delegate void IDispenser2Events_OnFinishRefillDoneEventHandler([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

    public delegate void IDispenser2Events_OnPrepareDispenseProgressEventHandler([In] double ProgressPercentage);

    public delegate void IDispenser2Events_OnPrepareDispenseDoneEventHandler([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

    public delegate void IDispenser2Events_OnFinishDispenseProgressEventHandler([In] double ProgressPercentage);

    public delegate void IDispenser2Events_OnFinishDispenseDoneEventHandler([In] int ErrorCode, [In] [MarshalAs(UnmanagedType.BStr)] string ErrorText);

    /// <summary>
    /// One colorant canister of the dispenser.
    /// </summary>
    [ComImport()]
    [Guid("ADF3766C-67DD-5673-86E2-B776F55C1775")]
    public interface ICanister2 {
        /// <summary>
        /// The only member declared here; canisters themselves are reached through IDispenser2 by
        /// index or by id.
        /// </summary>
        string ComponentId { get; }
    }

    /// <summary>
    /// Shares ICanister2's GUID; this is the type that GetCanisterByIndex and GetCanisterById
    /// return.
    /// </summary>
    [ComImport()]
    [Guid("ADF3766C-67DD-5673-86E2-B776F55C1775")]
    public interface Canister2 : ICanister2 {
    }

    /// <summary>
    /// The job the dispenser dispenses on StartDispense; the wrappers only hand it on.
    /// </summary>
    [ComImport()]
    [Guid("A8B8F57A-1E3B-5ED0-A0CA-E2D61618D996")]
    public interface IDispenseJob2 {
    }

    /// <summary>
    /// Shares IDispenseJob2's GUID; this is the type that IDispenser2.DispenseJob returns.
    /// </summary>
    [ComImport()]
    [Guid("A8B8F57A-1E3B-5ED0-A0CA-E2D61618D996")]
    public interface DispenseJob2 : IDispenseJob2 {
    }

    /// <summary>
    /// Default interface of the dispenser: the members Dispenser2Wrapper calls. The Start* methods
    /// begin an operation whose end the matching event reports.
    /// </summary>
    [ComImport()]
    [Guid("4C663BFF-8212-55F7-B630-9B4D7139FE13")]
    public interface IDispenser2 {
        /// <summary>
        /// Read-only identity and state of the dispenser; LocaleID is the only settable property.
        /// </summary>
        string Id { get; }
        string DispenserType { get; }
        string SerialCode { get; }
        bool IsInitialized { get; }
        DispenseJob2 DispenseJob { get; }
        TCanState CanState { get; }
        /// <summary>
        /// GetCanisterByIndex takes an index counted against CanisterCount. GetCanisterById takes
        /// the id string that the canister events also carry as CanisterId.
        /// </summary>
        int CanisterCount { get; }
        int LocaleID { get; set; }
        Canister2 GetCanisterByIndex(int index);
        Canister2 GetCanisterById([MarshalAs(UnmanagedType.BStr)] string id);
        void Abort();
        /// <summary>
        /// The configuration file path is passed as a BStr; success or failure comes back later
        /// through OnInitDone, not as a return value.
        /// </summary>
        void StartInit([MarshalAs(UnmanagedType.BStr)] string configFile);
        /// <summary>
        /// One of the few synchronous calls: it returns its bool result directly, with no event.
        /// </summary>
        bool ShowConfigEditor(int userLevel);
        void StartReset();
        void StartDispense();
        /// <summary>
        /// A single-canister purge reports through OnPurgeProgress and ends with OnPurgeDone.
        /// StartPurgeAll and StartPurgeSmart end with their own Done events.
        /// </summary>
        void StartPurge([MarshalAs(UnmanagedType.BStr)] string canisterId);
        void StartPurgeAll();
        void StartPurgeSmart();
        void ResetSmartPurgeTimer([MarshalAs(UnmanagedType.BStr)] string canisterId);
        void StartCleanNozzles();
        void StartMoveToFillPosition([MarshalAs(UnmanagedType.BStr)] string canisterId);
        void StartMoveToCleaningPosition([MarshalAs(UnmanagedType.BStr)] string canisterId);
        /// <summary>
        /// SetAgitation, SetRecirculation and SetNozzle switch a state and have no completion
        /// event.
        /// </summary>
        void SetAgitation(bool onOff);
        void SetRecirculation(bool onOff);
        void StartShutdown();
        void SetDialogButtonPressed(int dialogId, int button);
        void SetNozzle(bool opened);
        /// <summary>
        /// Reports through OnFinishRefillProgress and ends with OnFinishRefillDone, both keyed by
        /// canister id.
        /// </summary>
        void StartFinishRefill([MarshalAs(UnmanagedType.BStr)] string canisterId);
        /// <summary>
        /// StartPrepareDispense and StartFinishDispense each have their own progress and Done
        /// events, DispIds 20 to 23, separate from those of StartDispense.
        /// </summary>
        void StartPrepareDispense();
        void StartFinishDispense();
    }

    /// <summary>
    /// Coclass interface of the dispenser (created with new Dispenser2()): default interface plus
    /// events. CoClass names the class that new creates; under Mono that is the stand-in in
    /// stubs/IDD.
    /// </summary>
    [ComImport()]
    [Guid("4C663BFF-8212-55F7-B630-9B4D7139FE13")]
    [CoClass(typeof(Dispenser2Class))]
    public interface Dispenser2 : IDispenser2, IDispenser2Events_Event {
    }
}
