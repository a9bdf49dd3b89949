namespace WombatLegacy.Tinters
{
    using IDD;

    /// <summary>
    /// Dispenser 2 Interface
    /// </summary>
    public interface IDispenser2Wrapper
    {
        /// <summary>
        /// Gets the id of the Dispenser.
        /// CEME has 1 id, for CUBE we have to manage the ids.
        /// </summary>
        /// <value> Dispenser Id. </value>
        string Id { get; }

        /// <summary>
        /// Gets the type of the Dispenser.
        /// For CUBE it is always CUBE.
        /// For CEME it can be CEME or DS3.
        /// </summary>
        /// <value> Type of the Dispenser. </value>
        string DispenserType { get; }

        /// <summary>
        /// Gets the serial code.
        /// Always return empty string for CUBE.
        /// </summary>
        /// <value> Dispenser Serial code. </value>
        string SerialCode { get; }

        /// <summary>
        /// Gets a value indicating whether is initialized.
        /// </summary>
        /// <value> <c>True</c> if dispenser intialized; otherwise <c>False</c>. </value>
        bool IsInitialized { get; }

        /// <summary>
        /// Gets the dispense job.
        /// </summary>
        /// <value> The active dispense job. </value>
        DispenseJob2 DispenseJob { get; }

        /// <summary>
        /// Gets the can state.
        /// </summary>
        /// <value> The can state. </value>
        TCanState CanState { get; }

        /// <summary>
        /// Gets the number of Canisters.
        /// </summary>
        /// <value>The canister count. -1 if there are no canisters</value>
        int CanisterCount { get; }

        /// <summary>
        /// Gets or sets the locale ID for message localization.
        /// </summary>
        /// <value>The locale ID.</value>
        int LocaleID { get; set; }

        /// <summary>
        /// Gets the canister by index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns> The Canister instance.</returns>
        Canister2 GetCanisterByIndex(int index);

        /// <summary>
        /// Gets the canister by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns> The Canister instance.</returns>
        Canister2 GetCanisterById(string id);

        /// <summary>
        /// Aborts the active Hardware action.
        /// </summary>
        void Abort();

        /// <summary>
        /// Starts the initialize.
        /// </summary>
        /// <param name="configFile">The config file.</param>
        void StartInit(string configFile);

        /// <summary>
        /// Shows the configuration editor.
        /// </summary>
        /// <param name="userLevel">The user level.</param>
        /// <returns>True if any changes to the configuration; otherwise false</returns>
        bool ShowConfigEditor(int userLevel);

        /// <summary>
        /// Starts the reset.
        /// </summary>
        void StartReset();

        /// <summary>
        /// Starts the dispense.
        /// </summary>
        void StartDispense();

        /// <summary>
        /// Starts the purge.
        /// </summary>
        /// <param name="canisterId">The canister id. </param>
        void StartPurge(string canisterId);

        /// <summary>
        /// Starts the purge all.
        /// </summary>
        void StartPurgeAll();

        /// <summary>
        /// Starts the purge smart.
        /// </summary>
        void StartPurgeSmart();

        /// <summary>
        /// Resets the smart purge timer for a given canister.
        /// </summary>
        /// <param name="canisterId">The canister id.</param>
        void ResetSmartPurgeTimer(string canisterId);

        /// <summary>
        /// Starts the clean nozzles.
        /// </summary>
        void StartCleanNozzles();

        /// <summary>
        /// Starts the move to fill position.
        /// </summary>
        /// <param name="canisterId">The canister id. </param>
        void StartMoveToFillPosition(string canisterId);

        /// <summary>
        /// Starts the move to cleaning position.
        /// </summary>
        /// <param name="canisterId">The canister id. </param>
        void StartMoveToCleaningPosition(string canisterId);

        /// <summary>
        /// Sets the agitation.
        /// </summary>
        /// <param name="onOff">if set to <c>true</c> [on off].</param>
        void SetAgitation(bool onOff);

        /// <summary>
        /// Sets the recirculation.
        /// </summary>
        /// <param name="onOff">if set to <c>true</c> [on off].</param>
        void SetRecirculation(bool onOff);

        /// <summary>
        /// Starts the shutdown.
        /// </summary>
        void StartShutdown();

        /// <summary>
        /// Sets the dialog button pressed.
        /// </summary>
        /// <param name="dialogId">The dialog id.</param>
        /// <param name="button">The button pressed.</param>
        void SetDialogButtonPressed(int dialogId, int button);

        /// <summary>
        /// Sets the nozzle.
        /// </summary>
        /// <param name="opened">if set to <c>true</c> [opened].</param>
        void SetNozzle(bool opened);

        /// <summary>
        /// Starts the finish refill cycle.
        /// </summary>
        /// <param name="canisterId">The canister id.</param>
        void StartFinishRefill(string canisterId);

        /// <summary>
        /// Starts the prepare dispense.
        /// </summary>
        void StartPrepareDispense();

        /// <summary>
        /// Starts the finish dispense.
        /// </summary>
        void StartFinishDispense();

        /// <summary>
        /// Event on log entry.
        /// </summary>
        event IDispenser2Events_OnLogEntryEventHandler OnLogEntry;

        /// <summary>
        /// Occurs when [on init done].
        /// </summary>
        event IDispenser2Events_OnInitDoneEventHandler OnInitDone;

        /// <summary>
        /// Occurs when [on reset done].
        /// </summary>
        event IDispenser2Events_OnResetDoneEventHandler OnResetDone;

        /// <summary>
        /// Occurs when [on dispense progress].
        /// </summary>
        event IDispenser2Events_OnDispenseProgressEventHandler OnDispenseProgress;

        /// <summary>
        /// Occurs when [on dispense done].
        /// </summary>
        event IDispenser2Events_OnDispenseDoneEventHandler OnDispenseDone;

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
        /// Occurs when [on clean nozzles done].
        /// </summary>
        event IDispenser2Events_OnCleanNozzlesDoneEventHandler OnCleanNozzlesDone;

        /// <summary>
        /// Occurs when [on move to fill position done].
        /// </summary>
        event IDispenser2Events_OnMoveToFillPositionDoneEventHandler OnMoveToFillPositionDone;

        /// <summary>
        /// Occurs when [on move to cleaning position done].
        /// </summary>
        event IDispenser2Events_OnMoveToCleaningPositionDoneEventHandler OnMoveToCleaningPositionDone;

        /// <summary>
        /// Occurs when [on canister warning level].
        /// </summary>
        event IDispenser2Events_OnCanisterWarningLevelEventHandler OnCanisterWarningLevel;

        /// <summary>
        /// Occurs when [on canister empty].
        /// </summary>
        event IDispenser2Events_OnCanisterEmptyEventHandler OnCanisterEmpty;

        /// <summary>
        /// Occurs when [on shutdown done].
        /// </summary>
        event IDispenser2Events_OnShutdownDoneEventHandler OnShutdownDone;

        /// <summary>
        /// Occurs when [on dialog show].
        /// </summary>
        event IDispenser2Events_OnDialogShowEventHandler OnDialogShow;

        /// <summary>
        /// Occurs when [on dialog close].
        /// </summary>
        event IDispenser2Events_OnDialogCloseEventHandler OnDialogClose;

        /// <summary>
        /// Occurs on purge progress.
        /// </summary>
        event IDispenser2Events_OnPurgeProgressEventHandler OnPurgeProgress;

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
        /// Occurs when finish dispense done.
        /// </summary>
        event IDispenser2Events_OnFinishDispenseDoneEventHandler OnFinishDispenseDone;
    }
}
