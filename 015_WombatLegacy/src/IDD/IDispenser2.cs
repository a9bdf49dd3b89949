namespace IDD {
    using System.Runtime.InteropServices;
    using System;
    
    
    /// <summary>
    /// COM event source for the dispenser; handlers attached here are wired through the
    /// IDispenser2Events source interface, so event names and delegate signatures must match that
    /// interface exactly.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("2F97B38E-2523-5775-A8B4-042055A5F101")]
    [System.Runtime.InteropServices.ComEventInterface(typeof(IDispenser2Events), typeof(IDispenser2Events))]
    public interface IDispenser2Events_Event
    {
        event IDD.IDispenser2Events_OnLogEntryEventHandler OnLogEntry;

        event IDD.IDispenser2Events_OnInitDoneEventHandler OnInitDone;

        event IDD.IDispenser2Events_OnResetDoneEventHandler OnResetDone;

        event IDD.IDispenser2Events_OnDispenseProgressEventHandler OnDispenseProgress;

        event IDD.IDispenser2Events_OnDispenseDoneEventHandler OnDispenseDone;

        event IDD.IDispenser2Events_OnPurgeDoneEventHandler OnPurgeDone;

        event IDD.IDispenser2Events_OnPurgeAllDoneEventHandler OnPurgeAllDone;

        event IDD.IDispenser2Events_OnPurgeSmartDoneEventHandler OnPurgeSmartDone;

        event IDD.IDispenser2Events_OnCleanNozzlesDoneEventHandler OnCleanNozzlesDone;

        event IDD.IDispenser2Events_OnMoveToFillPositionDoneEventHandler OnMoveToFillPositionDone;

        event IDD.IDispenser2Events_OnMoveToCleaningPositionDoneEventHandler OnMoveToCleaningPositionDone;

        event IDD.IDispenser2Events_OnCanisterWarningLevelEventHandler OnCanisterWarningLevel;

        event IDD.IDispenser2Events_OnCanisterEmptyEventHandler OnCanisterEmpty;

        event IDD.IDispenser2Events_OnShutdownDoneEventHandler OnShutdownDone;

        event IDD.IDispenser2Events_OnDialogShowEventHandler OnDialogShow;

        event IDD.IDispenser2Events_OnDialogCloseEventHandler OnDialogClose;

        event IDD.IDispenser2Events_OnPurgeProgressEventHandler OnPurgeProgress;

        event IDD.IDispenser2Events_OnFinishRefillProgressEventHandler OnFinishRefillProgress;

        event IDD.IDispenser2Events_OnFinishRefillDoneEventHandler OnFinishRefillDone;

        event IDD.IDispenser2Events_OnPrepareDispenseProgressEventHandler OnPrepareDispenseProgress;

        event IDD.IDispenser2Events_OnPrepareDispenseDoneEventHandler OnPrepareDispenseDone;

        event IDD.IDispenser2Events_OnFinishDispenseProgressEventHandler OnFinishDispenseProgress;

        event IDD.IDispenser2Events_OnFinishDispenseDoneEventHandler OnFinishDispenseDone;
    }

    /// <summary>
    /// Declared here, not embedded from an interop assembly (none is in the tree), so that other
    /// assemblies can use these types.
    /// </summary>
    public delegate void IDispenser2Events_OnDialogCloseEventHandler([System.Runtime.InteropServices.InAttribute()] int DialogId);

    /// <summary>
    /// ProgressPercentage arrives as a double and CanisterId is marshalled as a BSTR, matching the
    /// COM signature.
    /// </summary>
    public delegate void IDispenser2Events_OnFinishRefillProgressEventHandler([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string CanisterId, [System.Runtime.InteropServices.InAttribute()] IDD.TActionCode ActionCode, [System.Runtime.InteropServices.InAttribute()] double ProgressPercentage);

    // Summary:
    //     Type of Action currently executed.
    [GuidAttribute("12C63240-3C65-470A-A855-D0E2E7904EA0")]
    public enum TActionCode {
        
        // Summary:
        //     Action is line purge.
        ActionLinePurge = 1,
        
        // Summary:
        //     Action is agitate.
        ActionAgitate = 2,
    }

    // Summary:
    //     Unit that an amount is expressed in.
    [GuidAttribute("474FF873-A064-4334-A1D8-32495C64D07F")]
    public enum TAmountUnit {
        
        // Summary:
        //     Unit is liter.
        unitLiter = 0,

        /// <summary>
        /// Numeric values are part of the COM contract and must not be renumbered.
        /// </summary>
        unitKilogram = 1,
    }

    // Summary:
    //     State of the canister.
    [GuidAttribute("0241F19D-563F-4D74-B019-2720C8C5476E")]
    public enum TCanState {

        // Summary:
        //     Canister is absent.
        CanAbsent = 0,

        // Summary:
        //     Canister is present.
        CanPresent = 1,

        // Summary:
        //     Canister state is not supported.
        CanStateNotSupported = 2,
    }

    // Summary:
    //     Message icon. 
    [GuidAttribute("47A46E3D-EB18-4757-9241-9BB7DE39586D")]
    public enum TMessageIcon {
        
        // Summary:
        //     Just an Information.
        iconInformation = 0
        ,
        
        // Summary:
        //     An question with Yes/No Anwser.
        iconQuestion = 1,
        
        // Summary:
        //     A warning.
        iconWarning = 2
        ,
        
        // Summary:
        //     An error.
        iconError = 3,
    }
}
