namespace WombatLegacy.Tinters
{
    using IDD;

    /// <summary>
    /// The Controller Interface
    /// </summary>
    public interface IIdexControllerWrapper
    {
        /// <summary>
        /// Aborts the active Hardware action.
        /// </summary>
        void Abort();

        /// <summary>
        /// Starts the initialize.
        /// </summary>
        /// <param name="iniFileName">Name of the ini file.</param>
        void StartInit(string iniFileName);

        /// <summary>
        /// Shows the configuration editor.
        /// </summary>
        /// <returns>
        /// Returns true if the dialog was closed using the OK button.
        /// </returns>
        bool ShowConfigEditorSafe();

        /// <summary>
        /// Configures the editor non secured option.
        /// </summary>
        /// <returns>
        /// Returns true if the dialog was closed using the OK button.
        /// </returns>
        bool ShowConfigEditorUnrestricted();

        /// <summary>
        /// Purges the specified canister.
        /// </summary>
        /// <param name="canisterID">The canister ID.</param>
        void Purge(string canisterID);

        /// <summary>
        /// Purges all.
        /// </summary>
        void PurgeAll();

        /// <summary>
        /// Sets the agitation.
        /// </summary>
        /// <param name="onOff">The on off.</param>
        void SetAgitation(bool onOff);

        /// <summary>
        /// Starts the purge smart.
        /// </summary>
        void StartPurgeSmart();

        /// <summary>
        /// Resets the smart purge timer.
        /// </summary>
        /// <param name="canisterId">The canister id.</param>
        void ResetSmartPurgeTimer(string canisterId);

        /// <summary>
        /// Gets the canister count.
        /// </summary>
        /// <value>The canister count.</value>
        int CanisterCount { get; }

        /// <summary>
        /// Gets the canister.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The canisters</returns>
        Canister2 GetCanisterByIndex(int index);

        /// <summary>
        /// Gets the canister by id.
        /// </summary>
        /// <param name="id">The id of the canister.</param>
        /// <returns>The canister</returns>
        Canister2 GetCanisterById(string id);

        /// <summary>
        /// Starts the clean nozzles.
        /// </summary>
        void StartCleanNozzles();

        /// <summary>
        /// Resets the dispenser.
        /// </summary>
        void StartReset();

        /// <summary>
        /// Dispenses cans
        /// </summary>
        void StartDispense();

        /// <summary>
        /// Shuts down the dispenser.
        /// </summary>
        void StartShutdown();

        /// <summary>
        /// Sets the dialog button pressed.
        /// </summary>
        /// <param name="dialogId">The dialog id.</param>
        /// <param name="button">The button.</param>
        void SetDialogButtonPressed(int dialogId, int button);

        /// <summary>
        /// Gets the state of the can.
        /// </summary>
        /// <value>The state of the can.</value>
        TCanState CanState { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is initialized.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is initialized; otherwise, <c>false</c>.
        /// </value>
        bool IsInitialized { get; }

        /// <summary>
        /// Occurs when [on init done].
        /// </summary>
        event IDispenser2Events_OnInitDoneEventHandler OnInitDone;

        /// <summary>
        /// Occurs when [on purge done].
        /// </summary>
        event IDispenser2Events_OnPurgeDoneEventHandler OnPurgeDone;

        /// <summary>
        /// Occurs when [on purge all done].
        /// </summary>
        event IDispenser2Events_OnPurgeAllDoneEventHandler OnPurgeAllDone;

        /// <summary>
        /// Occurs when [on purge smart done].
        /// </summary>
        event IDispenser2Events_OnPurgeSmartDoneEventHandler OnPurgeSmartDone;

        /// <summary>
        /// Occurs when [on canister empty].
        /// </summary>
        event IDispenser2Events_OnCanisterEmptyEventHandler OnCanisterEmpty;

        /// <summary>
        /// Occurs when [on canister warning level].
        /// </summary>
        event IDispenser2Events_OnCanisterWarningLevelEventHandler OnCanisterWarningLevel;

        /// <summary>
        /// Occurs when [on clean nozzles done].
        /// </summary>
        event IDispenser2Events_OnCleanNozzlesDoneEventHandler OnCleanNozzlesDone;

        /// <summary>
        /// Occurs when [on reset done].
        /// </summary>
        event IDispenser2Events_OnResetDoneEventHandler OnResetDone;

        /// <summary>
        /// Occurs when [on dispense done].
        /// </summary>
        event IDispenser2Events_OnDispenseDoneEventHandler OnDispenseDone;

        /// <summary>
        /// Occurs when [on dispense progress].
        /// </summary>
        event IDispenser2Events_OnDispenseProgressEventHandler OnDispenseProgress;

        /// <summary>
        /// Occurs when [on shutdown done].
        /// </summary>
        event IDispenser2Events_OnShutdownDoneEventHandler OnShutdownDone;

        /// <summary>
        /// Occurs on purge progress.
        /// </summary>
        event IDispenser2Events_OnPurgeProgressEventHandler OnPurgeProgress;

        /// <summary>
        /// Occurs when [on dialog show].
        /// </summary>
        event IDispenser2Events_OnDialogShowEventHandler OnDialogShow;

        /// <summary>
        /// Occurs when [on dialog close].
        /// </summary>
        event IDispenser2Events_OnDialogCloseEventHandler OnDialogClose;

        /// <summary>
        /// Occurs when [on finish dispense done].
        /// </summary>
        event IDispenser2Events_OnFinishDispenseDoneEventHandler OnFinishDispenseDone;

        /// <summary>
        /// Occurs when [on log entry].
        /// </summary>
        event IDispenser2Events_OnLogEntryEventHandler OnLogEntry;

        /// <summary>
        /// Occurs when [on move to fill position done].
        /// </summary>
        event IDispenser2Events_OnMoveToFillPositionDoneEventHandler OnMoveToFillPositionDone;

        /// <summary>
        /// Occurs when [on move to cleaning position done].
        /// </summary>
        event IDispenser2Events_OnMoveToCleaningPositionDoneEventHandler OnMoveToCleaningPositionDone;

        /// <summary>
        /// Occurs when [on finish refill progress].
        /// </summary>
        event IDispenser2Events_OnFinishRefillProgressEventHandler OnFinishRefillProgress;

        /// <summary>
        /// Occurs when [on finish refill done].
        /// </summary>
        event IDispenser2Events_OnFinishRefillDoneEventHandler OnFinishRefillDone;

        /// <summary>
        /// Occurs on prepare dispense progress.
        /// </summary>
        event IDispenser2Events_OnPrepareDispenseProgressEventHandler OnPrepareDispenseProgress;

        /// <summary>
        /// Occurs when prepare dispense done.
        /// </summary>
        event IDispenser2Events_OnPrepareDispenseDoneEventHandler OnPrepareDispenseDone;

        /// <summary>
        /// Occurs on finish dispense progress.
        /// </summary>
        event IDispenser2Events_OnFinishDispenseProgressEventHandler OnFinishDispenseProgress;

        /// <summary>
        /// Sets the recirculation.
        /// </summary>
        /// <param name="agitated">If set to <c>true</c> [agitated].</param>
        void SetRecirculation(bool agitated);

        /// <summary>
        /// Gets the active dispense job.
        /// </summary>
        /// <returns> Dispense job. </returns>
        IDispenseJob2 GetJob();
    }
}
