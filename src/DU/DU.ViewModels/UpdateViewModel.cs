/*
 * Drives the update window. It asks the background update service which packages apply, sorts them
 * into urgency groups under dock and dependency rules, then downloads and installs the chosen ones
 * while reporting progress and handling cancel and restart. Initialize runs once after
 * construction: it checks for a pending restart, then, if the service is busy with an operation
 * this app owns, resumes the UI for that operation. Scanning and applying both go through
 * InstanceHandler client calls with a Progress<OperationProgress> handler, which feeds
 * UpdateProgress and sends cancel and fault statuses to the finish methods. Selection changes flow
 * through UpdateComponent_PropertyChanged into dependency handling and RefreshUpdateItems, and
 * power or BitLocker events also refresh the view and can cancel an active download or install.
 */
using Windows.System.Power;

namespace Torritix.DU.ViewModels {
    #region Using Directives
    using System;
    using System.Windows;
    using System.Windows.Input;
    using Clarity.MVVM;
    using Extensions;
    using GUI.Core.Extensions;
    using System.Threading;
    using System.Collections.Generic;
    using System.Linq;
    using Asimov.Update;
    using Asimov.Logger;
    using System.Threading.Tasks;
    using Torritix.App.Core;
    using Torritix.App.Core.Configuration;
    using Torritix.App.Core.Utilities;
    using GUI.Core.Converters;
    using GUI.Core.Constants;
    using Asimov.Configuration;
    using Torritix.App.Core.ServiceAccessor;
    using Interface;
    using Asimov.Configuration.Provider;
    using Asimov.Configuration.Storage;
    using Asimov.ServiceShell.Configuration;
    using Asimov.UserSettings.Configuration;
    using Asimov.WindowsManagement;
    using Asimov.ServiceShell.Core;
    using System.Windows.Threading;
    using System.ComponentModel;
    using Asimov.UpdateClient;
    using System.Diagnostics;
    using Asimov.Utilities;
    using System.Runtime.InteropServices.WindowsRuntime;
    using System.Windows.Forms;
    using Microsoft.Win32;

    #endregion
    /// <summary>
    /// Update View Model
    /// </summary>
    public class UpdateViewModel : ViewModel, IUpdateViewModel {
        #region constants
        /// <summary>
        /// Compared against each package's SharedModules entries in MapComponentInfo; a package
        /// that lists it gets IsSelfUpdatePackage set on its ComponentInfo.
        /// </summary>
        private const string TORRITIX_CORE_MODULE_ID = "107714";
        #endregion

        #region private fields

        /// <summary>
        /// Static, so every instance of this view model writes to the same logger.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(typeof(UpdateViewModel));
        /// <summary>
        /// Backing text for PowerAdapterMessage; the getter only exposes it in the review states,
        /// so a value stored here stays hidden during other states.
        /// </summary>
        private string _powerMessage = string.Empty;
        private string _auxilaryScanMessages = string.Empty;
        private bool recommendedIsChecked = true;
        private bool optionalIsVisible = true;
        private string _selectedReleaseID = string.Empty;
        /// <summary>
        /// The four urgency lists are reassigned by RefreshUpdateItems only when their group is
        /// visible; a hidden group keeps whatever list it held before.
        /// </summary>
        private List<UpdateComponentViewModel> criticalList = new List<UpdateComponentViewModel>();
        private List<UpdateComponentViewModel> securityList = new List<UpdateComponentViewModel>();
        private List<UpdateComponentViewModel> recommendedList = new List<UpdateComponentViewModel>();
        private List<UpdateComponentViewModel> optionalList = new List<UpdateComponentViewModel>();
        private DelegateCommand _checkForUpdatesCmd;
        private bool criticalIsChecked = true;
        private bool securityIsChecked = true;
        private bool criticalIsEnabled = true;
        private bool securityIsEnabled = true;
        private string _informationMessage = string.Empty;
        private string _warningMessage = string.Empty;
        private bool criticalIsVisible = true;
        private bool securityIsVisible = true;
        private bool recommendedIsEnabled = true;
        private bool optionalIsEnabled = true;
        private string _autoRestartMessage = string.Empty;
        /// <summary>
        /// Defaults to a 0–100 scale; every determinate progress stage sets the range again before
        /// writing ProgressValue.
        /// </summary>
        private double _progressMax = 100;
        private bool recommendedIsVisible = true;
        private bool optionalIsChecked = true;
        private ICommand _exitCommand;
        private DelegateCommand _restartCmd;
        /// <summary>
        /// Restart deadline written by InstallUpdatesFinished when automatic restart applies;
        /// SystemRestartCountDown compares DateTime.Now against it on each timer tick.
        /// </summary>
        private DateTime _restartAfterTime = DateTime.Now;
        private string _prereqMessage = string.Empty;
        private string _dockSelectedMessage = string.Empty;
        private string _progressText = string.Empty;
        private string _autoRestartOptionLockedMessage = string.Empty;
        private string _peripheralConnectionMessage = string.Empty;
        private string _selfUpdateFoundMessage = string.Empty;
        private string _selfUpdateInstallPendingMessage = string.Empty;
        private string _biosRebootWarning = string.Empty;
        /// <summary>
        /// Holds the mapped scan result stored by DetermineUpdates_Complete before it is filtered
        /// and turned into view models.
        /// </summary>
        private List<ComponentInfo> _serviceUpdate = new List<ComponentInfo>();
        private bool _progressIsIndeterminate = true;
        private bool _progressTextSpinnerIsVisible;
        /// <summary>
        /// Read by CanCheckForUpdates and folded into the DockIsChecked getter, so it both disables
        /// scanning and forces the dock box to show as checked.
        /// </summary>
        private bool _isUpdateOperationInProgress = false;
        /// <summary>
        /// Guards Initialize so the restart check and operation resume run only on the first call.
        /// </summary>
        private bool _isInitialized = false;
        /// <summary>
        /// Set at the end of DoCancelMaintenanceOperation; while true, further cancel requests
        /// return at once and CancelMaintenanceCommand reports it cannot execute. The finish paths
        /// clear it.
        /// </summary>
        private bool _cancelInProgress;
        /// <summary>
        /// Only DoSystemRestart sets this, after Reboot fails; CanSystemRestart then disables the
        /// restart command.
        /// </summary>
        private bool _systemRestartFailed;
        /// <summary>
        /// Captured in Initialize from the calling thread; Shutdown calls from timer and task
        /// threads are marshalled through it, so it is null until Initialize has run.
        /// </summary>
        private Dispatcher _uiDispatcher;
        /// <summary>
        /// Formats raw byte counts into display text for the download progress line.
        /// </summary>
        private ByteSizeConverter _bytes = new ByteSizeConverter();
        private string _downloadingStatus = string.Empty;
        private string _installStatus = string.Empty;
        private DelegateCommand _exitBlockingCmd;
        /// <summary>
        /// Its count drives the ready and failure texts in MainDownloadsReadyForInstall.
        /// </summary>
        private List<ComponentInfo> _downloadedUpdates = new List<ComponentInfo>();
        private string _downloadsReadyStatus = string.Empty;
        /// <summary>
        /// Replaced with a new InventoryComponentUpdate, built from the two callback fields, each
        /// time a cancel starts.
        /// </summary>
        private InventoryComponentUpdate _liveUpdate;
        private UpdateResult _updateResult;
        private GUIUpdateProcessState _state;
        private readonly InternalUpdateFatalErrorCallback _fatalErrorCallback;
        private readonly InternalUpdateCompletedCallback _completedCallback;
        private string _prescribedUpdateRebootMessage = string.Empty;
        private string _scanResult;
        /// <summary>
        /// Null until the first load or reconstruction; most readers check for null before using
        /// it.
        /// </summary>
        private List<UpdateComponentViewModel> _availableUpdates;
        private List<UpdateComponentViewModel> _dockList = new List<UpdateComponentViewModel>();
        private bool _dockIsEnabled = true;
        private bool _dockIsVisible = true;
        private string _resolutionMessage = string.Empty;
        private DelegateCommand _launchBitLockerSettingsCmd;
        private bool _isPowerAdapterconnected;
        private bool _isAffectsBitLocker;
        private bool _isBitLockerOperationInProgress;
        /// <summary>
        /// Kept as the inverse of _isBitLockerOperationInProgress by that property's setter.
        /// </summary>
        private bool _isNotBitLockerOperationInProgress;
        private bool _isBitLockerEnabled;
        private bool _isAutomaticallySuspendBitLockerEnabled;
        /// <summary>
        /// Set while code changes IsSelected on many items at once; UpdateComponent_PropertyChanged
        /// skips its dependency handling and refresh while it is true, so bulk changes do not
        /// cascade item by item.
        /// </summary>
        private bool _isMultipleSelectionInProgress;
        private BitLockerStatusWatcher _bitLockerStatusWatcher;
        private DelegateCommand _cancelMaintenanceCmd;
        private DelegateCommand<bool> selectAllCriticalCommand;
        private DelegateCommand<bool> selectAllSecurityCommand;
        /// <summary>
        /// Exposed as RetryLastCommand; CheckForUpdatesStartAsync points it at the
        /// check-for-updates command.
        /// </summary>
        private ICommand _lastCmd;
        private DelegateCommand _downloadAndInstallCommand;
        private DelegateCommand<bool> selectAllRecommendedCommand;
        /// <summary>
        /// Fires SystemRestartCountDown every 30 seconds once an automatic restart is scheduled; it
        /// is disposed when the deadline passes or before a new one is made.
        /// </summary>
        private System.Threading.Timer _timerRestartCountdown;
        private DelegateCommand<bool> _selectAllOptionalCommand;
        private DelegateCommand<bool> _selectAllDockUpdatesCommand;
        private bool _isRestartRequired;
        /// <summary>
        /// These three counters are reset at the start of ApplyApplicableUpdates and then filled
        /// from the service's per-component results; InstallUpdatesFinished packs them into
        /// UpdateResult.
        /// </summary>
        private int _numberOfInstallSuccessful;
        private int _numberOfInstallFailed;
        private int _numberOfInstallUpdates;
        private double _progressMin;
        private double _progressVal;
        private bool _dockIsChecked;
        private ActivityState _activity;
        /// <summary>
        /// Null until the Activity setter first sees a current value other than Invalid.
        /// </summary>
        private ActivityState? _lastActivity;
        private bool _autoReboot;
        private bool _lockAutoRestartOption;
        /// <summary>
        /// Set when a result reports SELF_AND_CHAINED_PENDING; InstallUpdatesFinished then picks
        /// one of two pending self-update warnings.
        /// </summary>
        protected bool _hasPendingSelfUpdate = false;
        /// <summary>
        /// The two resume flags below tell DoDownloadAndInstall and DoCheckForUpdates to attach to
        /// an operation the service is already running, instead of blocking on it or starting a new
        /// one.
        /// </summary>
        protected bool _isApplyUpdatesOperationInProgress;
        protected bool _isGetApplicableUpdatesOperationInProgress;
        #endregion

        #region UpdateViewModel Properties
        public bool IsUpdateOperationInProgress {
            get {
                return _isUpdateOperationInProgress;
            }
            // Also raises DockIsChecked, because that getter ORs in this flag. The side bar's
            // links are disabled for as long as an update operation runs.
            set {
                SetProperty( ref _isUpdateOperationInProgress, value, nameof( IsUpdateOperationInProgress ),nameof(DockIsChecked) );
                App.Current.ViewModelLocator.SideBarViewModel.IsLinksEnabled = !value;                
            }
        }

        public bool ProgressIsIndeterminate {
            get {
                return _progressIsIndeterminate;
            }
            set {
                SetProperty( ref _progressIsIndeterminate, value, nameof( ProgressIsIndeterminate ) );
            }
        }

        public bool ProgressTextSpinnerIsVisible {
            get {
                return _progressTextSpinnerIsVisible;
            }
            set {
                SetProperty( ref _progressTextSpinnerIsVisible, value, nameof( ProgressTextSpinnerIsVisible ) );
            }
        }

        public GUIUpdateProcessState State {
            get {
                return _state;
            }
            // Raises change notices for the message properties whose getters filter on State, so
            // bound views read them again after every state change.
            set {
                SetProperty( ref _state, value, nameof( PeripheralConnectionMessage ),
                    nameof( DockSelectedMessage ), nameof( BIOSRebootWarning ), 
                    nameof( PowerAdapterMessage ), nameof( State ), nameof( AvailableUpdates ) );
            }
        }

        /// <summary>
        /// Returns the stored warning only in ReviewUpdates or ReapplyUpdates and empty text in
        /// every other state.
        /// </summary>
        public string PowerAdapterMessage {
            get {
                if ( State == GUIUpdateProcessState.ReviewUpdates || State == GUIUpdateProcessState.ReapplyUpdates ) {
                    return _powerMessage;
                }

                return string.Empty;
            }

            private set {
                SetProperty( ref _powerMessage, value, nameof( PowerAdapterMessage ) );
            }
        }

        /// <summary>
        /// Queries the OS each time it is read rather than returning the stored field, so callers
        /// always get the live adapter status.
        /// </summary>
        public bool IsSystemPowerAdapterConnected {
            get {
                return GetPowerAdapterConnectionStatus();
            }
            private set {
                _isPowerAdapterconnected = value;
            }
        }
        
        public bool IsAffectsBitLocker {
            get {
                return _isAffectsBitLocker;
            }
            set {
                SetProperty( ref _isAffectsBitLocker, value, nameof( IsAffectsBitLocker ) );
            }
        }

        public bool IsBitLockerOperationInProgress {
            get {
                return _isBitLockerOperationInProgress;
            }
            // Updates the inverse property first, so both bindings are notified on every change.
            set {
                IsNotBitLockerOperationInProgress = !value;
                SetProperty( ref _isBitLockerOperationInProgress, value, nameof( IsBitLockerOperationInProgress ) );
            }
        }

        public bool IsNotBitLockerOperationInProgress {
            get {
                return _isNotBitLockerOperationInProgress;
            }
            set {
                SetProperty( ref _isNotBitLockerOperationInProgress, value, nameof( IsNotBitLockerOperationInProgress ) );
            }
        }

        public bool IsBitLockerEnabled {
            get {
                return _isBitLockerEnabled;
            }
            set {
                SetProperty( ref _isBitLockerEnabled, value, nameof( IsBitLockerEnabled ) );
            }
        }

        public bool IsAutomaticallySuspendBitLockerEnabled {
            get {
                return _isAutomaticallySuspendBitLockerEnabled;
            }
            // Persists the choice to Settings.General and pushes it into the static flag that all
            // item view models read. It then refreshes with the current dock checkbox, so
            // BitLocker-dependent warnings such as the auto-restart lock are worked out again.
            set {
                Settings.General.SuspendBitLocker = value;
                UpdateComponentViewModel.IsAutomaticallySuspendBitLockerEnabled = value;
                SetProperty( ref _isAutomaticallySuspendBitLockerEnabled, value, nameof( IsAutomaticallySuspendBitLockerEnabled ) );
                RefreshUpdateItems( _dockIsChecked );
            }
        }

        public List<UpdateComponentViewModel> DockList {
            get {
                return _dockList;
            }

            private set {
                SetProperty( ref _dockList, value, nameof( DockList ) );
            }
        }

        public bool DockIsEnabled {
            get {
                return _dockIsEnabled;
            }
            set {
                SetProperty( ref _dockIsEnabled, value, nameof( DockIsEnabled ), nameof( DockIsChecked ) );
            }
        }

        /// <summary>
        /// Picks the power API by App.Current.Universal; the same test chooses which power-change
        /// event is subscribed in InitializePowerStateChangeEventHandler.
        /// </summary>
        private bool GetPowerAdapterConnectionStatus() {
            bool isPowerAdapterConnected = false;
            if ( App.Current.Universal ) {
                _logger.Info( "Power status From UWP App" );
                isPowerAdapterConnected = this.GetPowerStatusUsingUWP_API();
            }
            else {
                _logger.Info( "Power status From Classic App" );
                isPowerAdapterConnected = this.GetPowerStatusUsingWin32API();
            }

            return isPowerAdapterConnected;
        }

        /// <summary>
        /// Only PowerSupplyStatus.Adequate counts as connected; NotPresent and Inadequate both give
        /// false.
        /// </summary>
        private bool GetPowerStatusUsingUWP_API() {
            return ( PowerSupplyStatus.Adequate == PowerManager.PowerSupplyStatus );
        }

        /// <summary>
        /// Only PowerLineStatus.Online counts as connected; Offline and Unknown both give false.
        /// </summary>
        private bool GetPowerStatusUsingWin32API() {            
            return ( System.Windows.Forms.PowerLineStatus.Online == SystemInformation.PowerStatus.PowerLineStatus );
        }

        public bool AutoRestart {
            get {
                return _autoReboot;
            }
            set {
                SetProperty( ref _autoReboot, value, nameof( AutoRestart ) );
            }
        }

        public bool LockAutoRestartOption {
            get {
                return _lockAutoRestartOption;
            }
            set {
                SetProperty( ref _lockAutoRestartOption, value, nameof( LockAutoRestartOption ) );
            }
        }

        public string AutoRestartOptionLockedMessage {
            get {
                return _autoRestartOptionLockedMessage;
            }

            private set {
                SetProperty( ref _autoRestartOptionLockedMessage, value, nameof( AutoRestartOptionLockedMessage ) );
            }
        }

        public string SelfUpdateFoundInfoMessage {
            get {
                return _selfUpdateFoundMessage;
            }

            private set {
                SetProperty( ref _selfUpdateFoundMessage, value, nameof( SelfUpdateFoundInfoMessage ) );
            }
        }

        public string SelfUpdatePendingWarningMessage {
            get {
                return _selfUpdateInstallPendingMessage;
            }

            private set {
                SetProperty( ref _selfUpdateInstallPendingMessage, value, nameof( SelfUpdatePendingWarningMessage ) );
            }
        }

        /// <summary>
        /// Set by the apply progress handler after the first install-stage cancel warning, so that
        /// warning appears once; InstallUpdatesFinished reads it to decide whether to keep the
        /// cancel text.
        /// </summary>
        public bool IsShowCancelWarning { get; set; }

        /// <summary>
        /// Non-empty only when the dock box is checked and visible, the state is ReviewUpdates or
        /// ReapplyUpdates, and an update list exists. The text is loaded from resources on each
        /// read, so whatever the private setter stored is replaced whenever the message is shown.
        /// </summary>
        public string DockSelectedMessage {
            get {
                if ( DockIsChecked && DockIsVisible ) {
                    if ( State == GUIUpdateProcessState.ReviewUpdates || State == GUIUpdateProcessState.ReapplyUpdates ) {
                        if ( AvailableUpdates != null) {
                            _dockSelectedMessage = ( string ) App.Current.FindResource( "localDockCheckedImportantMessage" );
                            return _dockSelectedMessage;
                        }
                    }
                }

                return string.Empty;
            }

            private set {
                SetProperty( ref _dockSelectedMessage, value, nameof( DockSelectedMessage ) );
            }
        }

        public string BIOSRebootWarning {
            get {
                if ( State == GUIUpdateProcessState.ReviewUpdates || State == GUIUpdateProcessState.ReapplyUpdates ) {
                    return _biosRebootWarning;
                }

                return string.Empty;
            }

            private set {
                SetProperty( ref _biosRebootWarning, value, nameof( BIOSRebootWarning ) );
            }
        }

        public string PrescribedUpdateRebootMessage {
            get {
                return _prescribedUpdateRebootMessage;
            }

            private set {
                SetProperty( ref _prescribedUpdateRebootMessage, value, nameof( PrescribedUpdateRebootMessage ) );
            }
        }

        public string AuxilaryScanMessages {
            get {
                return _auxilaryScanMessages;
            }

            private set {
                SetProperty( ref _auxilaryScanMessages, value, nameof( AuxilaryScanMessages ) );
            }
        }

        public bool DockIsChecked {
            get {
                // Reads as checked while any update operation runs, whatever value was last
                // stored.
                return _dockIsChecked || IsUpdateOperationInProgress;
            }

            set {

                // Refuses the change when there are no dock updates, or when checking is requested
                // while any dock item disallows installing. Example: DockList holds two items, one
                // with IsInstallAllowedDockUpdates false, and value is true; the box is disabled
                // and stored as false.
                if ( DockList.Count <= 0 || ( true == value && DockList.Any( x => !x.IsInstallAllowedDockUpdates ) ) ) {
                    DockIsEnabled = false;
                    SetProperty( ref _dockIsChecked, false, nameof( DockIsChecked ) );
                    return;
                }

                // On an accepted change the box is enabled again and the static IsDockSelected
                // flag is set, so every item view model sees the new dock choice.
                DockIsEnabled = true;
                UpdateComponentViewModel.IsDockSelected = value;
                SetProperty( ref _dockIsChecked, value, nameof( DockIsChecked ), nameof(DockSelectedMessage ) );
            }
        }

        public List<UpdateComponentViewModel> RecommendedList {
            get {
                return recommendedList;
            }
            set {
                SetProperty( ref recommendedList, value, nameof( RecommendedList ) );
            }
        }

        public UpdateResult UpdateResult {
            get {
                return _updateResult;
            }
            set {
                SetProperty( ref _updateResult, value, nameof( UpdateResult ) );
            }
        }

        public bool OptionalIsVisible {
            get {
                return optionalIsVisible;
            }
            set {
                SetProperty( ref optionalIsVisible, value, nameof( OptionalIsVisible ) );
            }
        }

        public bool CriticalIsChecked {
            get {
                return criticalIsChecked;
            }

            set {
                // Unchecking is ignored while the dock box is checked and the critical group holds
                // a dock update, which keeps that group checked alongside the dock selection.
                if ( !value && DockIsChecked ) {
                    if ( CriticalList.Any( x => x.Info.IsDockUpdate ) ) {
                        return;
                    }
                }
                SetProperty( ref criticalIsChecked, value, nameof( CriticalIsChecked ) );

            }
        }

        public bool SecurityIsChecked {
            get {
                return securityIsChecked;
            }
            set {
                // Same rule as CriticalIsChecked, applied to the security group.
                if ( !value && DockIsChecked ) {
                    if ( SecurityList.Any( x => x.Info.IsDockUpdate ) ) {
                        return;
                    }
                }
                SetProperty( ref securityIsChecked, value, nameof( SecurityIsChecked ) );
            }
        }

        public bool CriticalIsEnabled {
            get {
                return criticalIsEnabled;
            }
            set {
                SetProperty( ref criticalIsEnabled, value, nameof( CriticalIsEnabled ) );
            }
        }

        public bool SecurityIsEnabled {
            get {
                return securityIsEnabled;
            }
            set {
                SetProperty( ref securityIsEnabled, value, nameof( SecurityIsEnabled ) );
            }
        }

        private void DoExit() {
                App.Current.Shutdown();
        }

        public bool CriticalIsVisible {
            get {
                return criticalIsVisible;
            }
            set {
                SetProperty( ref criticalIsVisible, value, nameof( CriticalIsVisible ) );
            }
        }

        public bool SecurityIsVisible {
            get {
                return securityIsVisible;
            }
            set {
                SetProperty( ref securityIsVisible, value, nameof( SecurityIsVisible ) );
            }
        }

        public bool RecommendedIsVisible {
            get {
                return recommendedIsVisible;
            }
            set {
                SetProperty( ref recommendedIsVisible, value, nameof( RecommendedIsVisible ) );
            }
        }

        public bool RecommendedIsEnabled {
            get {
                return recommendedIsEnabled;
            }
            set {
                SetProperty( ref recommendedIsEnabled, value, nameof( RecommendedIsEnabled ) );
            }
        }

        public bool RecommendedIsChecked {
            get {
                return recommendedIsChecked;
            }
            set {

                // A false value is dropped, so this setter can only store true.
                if ( !value ) {
                    return;
                }

                SetProperty( ref recommendedIsChecked, value, nameof( RecommendedIsChecked ) );
            }
        }

        public bool DockIsVisible {
            get {
                return _dockIsVisible;
            }

            set {
                SetProperty( ref _dockIsVisible, value, nameof( DockIsVisible ) );
            }
        }

        public ICommand CancelMaintenanceCommand {
            get {
                // Created on first use; its CanExecute turns false once a cancel has started,
                // until a finish path clears _cancelInProgress.
                if ( _cancelMaintenanceCmd == null ) {
                    _cancelMaintenanceCmd = new DelegateCommand(
                        CancelMaintenanceOperation,
                        CanCancelMaintenanceOperation
                    );
                }
                return _cancelMaintenanceCmd;
            }
        }

        private bool CanCancelMaintenanceOperation() {
            return !_cancelInProgress;
        }

        /// <summary>
        /// Holds the countdown text that InstallUpdatesFinished and SystemRestartCountDown write
        /// while an automatic restart is pending; a failed reboot clears it.
        /// </summary>
        public string AutoRestartMessage {
            get {
                return _autoRestartMessage;
            }

            private set {
                SetProperty( ref _autoRestartMessage, value, nameof( AutoRestartMessage ) );
            }
        }

        public bool OptionalIsChecked {
            get {
                return optionalIsChecked;
            }
            set {
                // Like RecommendedIsChecked, only true is stored here.
                if ( !value ) {
                    return;
                }

                SetProperty( ref optionalIsChecked, value, nameof( OptionalIsChecked ) );
            }
        }

        public bool OptionalIsEnabled {
            get {
                return optionalIsEnabled;
            }
            set {
                SetProperty( ref optionalIsEnabled, value, nameof( OptionalIsEnabled ) );
            }
        }

        public List<UpdateComponentViewModel> OptionalList {
            get {
                return optionalList;
            }
            set {
                SetProperty( ref optionalList, value, nameof( OptionalList ) );
            }
        }

        public string PeripheralConnectionMessage {
            get {
                // Shown in the review states and also while downloading, ready for install, or
                // installing, so the peripheral warning stays visible through the apply.
                if ( State == GUIUpdateProcessState.ReviewUpdates || State == GUIUpdateProcessState.ReapplyUpdates || State == GUIUpdateProcessState.DownloadingUpdate || State == GUIUpdateProcessState.ReadyForInstall || State == GUIUpdateProcessState.InstallingUpdates ) {
                    return _peripheralConnectionMessage;
                }

                return string.Empty;
            }

            private set {
                SetProperty( ref _peripheralConnectionMessage, value, nameof( PeripheralConnectionMessage ) );
            }
        }

        #region SelectAlL Commands

        public ICommand SelectAllCriticalCommand {
            get {
                // Each select-all command is created on first use and receives the checkbox value
                // as its bool parameter.
                if ( selectAllCriticalCommand == null ) {
                    selectAllCriticalCommand = new DelegateCommand<bool>( DoSelectAllCriticalUpdates );
                }
                return selectAllCriticalCommand;
            }
        }

        public ICommand SelectAllSecurityCommand {
            get {
                if ( selectAllSecurityCommand == null ) {
                    selectAllSecurityCommand = new DelegateCommand<bool>( DoSelectAllSecurityUpdates );
                }
                return selectAllSecurityCommand;
            }
        }
        public ICommand SelectAllRecommendedCommand {
            get {
                if ( selectAllRecommendedCommand == null ) {
                    selectAllRecommendedCommand = new DelegateCommand<bool>( DoSelectAllRecommendedUpdates );
                }
                return selectAllRecommendedCommand;
            }
        }

        public ICommand DownloadAndInstallCommand {
            get {
                if ( _downloadAndInstallCommand == null ) {
                    // CanDownloadAndInstall enables this only when at least one update is
                    // selected, or when no list exists yet.
                    _downloadAndInstallCommand = new DelegateCommand(
                        DoDownloadAndInstall,
                        CanDownloadAndInstall
                    );
                }
                return _downloadAndInstallCommand;
            }
        }

        public ICommand SelectAllOptionalCommand {
            get {
                if ( _selectAllOptionalCommand == null ) {
                    _selectAllOptionalCommand = new DelegateCommand<bool>( DoSelectAllOptionalUpdates );
                }
                return _selectAllOptionalCommand;
            }
        }

        public List<UpdateComponentViewModel> CriticalList {
            get {
                return criticalList;
            }
            set {
                // Also raises AvailableUpdates, so bindings that depend on the full list refresh
                // when a group list is replaced.
                SetProperty( ref criticalList, value, nameof( CriticalList ), nameof( AvailableUpdates ) );
            }
        }

        #endregion

        public List<UpdateComponentViewModel> SecurityList {
            get {
                return securityList;
            }
            set {
                SetProperty( ref securityList, value, nameof( SecurityList ), nameof( AvailableUpdates ) );
            }
        }

        public string ProgressText {
            get {
                return _progressText;
            }
            set {
                SetProperty( ref _progressText, value, nameof( ProgressText ) );
            }
        }

        public double ProgressMinimum {
            get {
                return _progressMin;
            }
            set {
                SetProperty( ref _progressMin, value, nameof( ProgressMinimum ) );
            }
        }

        public double ProgressMaximum {
            get {
                return _progressMax;
            }
            set {
                SetProperty( ref _progressMax, value, nameof( ProgressMaximum ) );
            }
        }

        public double ProgressValue {
            get {
                return _progressVal;
            }
            set {
                SetProperty( ref _progressVal, value, nameof( ProgressValue ) );
            }
        }

        public List<UpdateComponentViewModel> AvailableUpdates {
            get {
                return _availableUpdates;
            }
            set {
                SetProperty( ref _availableUpdates, value, nameof( AvailableUpdates ) );
            }
        }

        public string PrerequisiteMessage {
            get {
                return _prereqMessage;
            }

            private set {
                SetProperty( ref _prereqMessage, value, nameof( PrerequisiteMessage ) );
            }
        }

        public ActivityState Activity {
            get {
                return _activity;
            }
            // Before the new value is stored, a current activity other than Invalid is kept in
            // _lastActivity. Example: moving from Scanning to Determine leaves _lastActivity as
            // Scanning; moving out of Invalid does not overwrite it.
            set {
                if ( _activity != ActivityState.Invalid ) {
                    _logger.Info( "Activity: " + _lastActivity + " -> " + _activity );
                    _lastActivity = _activity;
                }

                SetProperty( ref _activity, value, nameof( Activity ) );
            }
        }

        public string InformationMessage {
            get {
                return _informationMessage;
            }

            private set {
                SetProperty( ref _informationMessage, value, nameof( InformationMessage ) );
            }
        }

        public string WarningMessage {
            get {
                return _warningMessage;
            }

            private set {
                SetProperty( ref _warningMessage, value, nameof( WarningMessage ) );
            }
        }

        public string DownloadingStatus {
            get {
                return _downloadingStatus;
            }

            private set {
                SetProperty( ref _downloadingStatus, value, nameof( DownloadingStatus ) );
            }
        }

        public string InstallingStatus {
            get {
                return _installStatus;
            }

            private set {
                SetProperty( ref _installStatus, value, nameof( InstallingStatus ) );
            }
        }

        public List<ComponentInfo> DownloadedUpdates {
            get {
                return _downloadedUpdates;
            }

            set {
                SetProperty( ref _downloadedUpdates, value, nameof( DownloadedUpdates ) );
            }
        }

        public string DownloadsReadyStatus {
            get {
                return _downloadsReadyStatus;
            }
            set {
                SetProperty( ref _downloadsReadyStatus, value, nameof( DownloadsReadyStatus ) );
            }
        }

        /// <summary>
        /// Raw service packages from the last scan or resumed request; GetSelectedUpdates finds the
        /// packages to send by matching identifiers here, so it must match AvailableUpdates.
        /// </summary>
        public List<PrisaRixPackageInfo> UpdatesFromService { get; set; }

        #endregion

        public string ScanResult {
            get {
                return _scanResult;
            }
            set {
                SetProperty( ref _scanResult, value, nameof( ScanResult ) );
            }
        }

        public string ResolutionMessage {
            get {
                return _resolutionMessage;
            }
            set {
                SetProperty( ref _resolutionMessage, value, nameof( ResolutionMessage ) );
            }
        }

        #region contructor and deconstructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        public UpdateViewModel() {
            // Assigns the backing field directly; the public setter would write the setting back
            // and call RefreshUpdateItems before any update list exists.
            _isAutomaticallySuspendBitLockerEnabled = Settings.General.SuspendBitLocker;

            // Subscribes to power changes so adapter-dependent warnings and cancels react at once.
            InitializePowerStateChangeEventHandler();

            // Starts BitLocker monitoring early; if the watcher cannot be created the field stays
            // null and the ?. calls later skip it.
            SetupBitLockerWatcher();

            _logger.Info( "Explictly instantiating Service Configuration" );

            // Configures ServiceCfg with a FirstReadLastWriteSelector over a registry key under
            // HKLM; the reboot-reminder timestamp read from
            // ServiceCfg.PrescribedUpdateRebootPending comes from this setup.
            ConfigManager.Configure(typeof(ServiceCfg),
                new FirstReadLastWriteSelector( new RegistryStorage( "HKLM\\SOFTWARE\\TORRITIX\\UpdateService\\Service" ) ), true);

            _logger.Info( "Update View Model Initialized" );
        }

        ~UpdateViewModel() {
            // Releases the BitLocker watcher if the view model is collected.
            CleanupBitLockerWatcher();
        }
        #endregion
        #region Methods
        /// <summary>
        /// Uses the same Universal test as GetPowerAdapterConnectionStatus, so the event source
        /// matches the API that reports status.
        /// </summary>
        private void InitializePowerStateChangeEventHandler() {
            if ( App.Current.Universal ) {
                this.InitializeUWPPowerStateChangeEventHandler();
            }
            else {
                this.InitializeWin32PowerStateChangeEventHandler();
            }
        }

        private void InitializeUWPPowerStateChangeEventHandler() {
            _logger.Info( "Power state handler : UWP" );
            // PowerManager_PowerSupplyStatusChanged takes (object, object), so one handler serves
            // both this event and the classic PowerModeChanged delegate.
            PowerManager.PowerSupplyStatusChanged += new EventHandler<object>( PowerManager_PowerSupplyStatusChanged );
        }

        private void InitializeWin32PowerStateChangeEventHandler() {
            _logger.Info( "Power State handler : Classic" );
            // PowerModeChanged also fires on suspend and resume, not only on adapter changes, so
            // each such event runs the same refresh.
            SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler( PowerManager_PowerSupplyStatusChanged );
        }

        private void SetupBitLockerWatcher() {
            try {
                // Returns at once if a watcher exists, so repeated calls do not create a second
                // one.
                if ( _bitLockerStatusWatcher != null ) {
                    return;
                }

                _bitLockerStatusWatcher = new BitLockerStatusWatcher( new OnBitLockerStatusChangedEventHandler( OnBitLockerStatusChanged ) );
            }
            catch ( Exception exception ) {
                _logger.Error( "Exception occurred while trying to set up a BitLocker status watcher.", exception );
                // A failed setup leaves the field null, so the StartWatcher and StopWatcher calls
                // elsewhere become no-ops.
                _bitLockerStatusWatcher = null;
            }
        }

        private void CleanupBitLockerWatcher() {
            try {
                _bitLockerStatusWatcher?.Dispose();
                // The field is cleared on both success and failure, so a second cleanup does not
                // dispose again.
                _bitLockerStatusWatcher = null;
            }
            catch ( Exception exception ) {
                _logger.Error( "Exception occurred while trying to clean up the BitLocker status watcher.", exception );
                _bitLockerStatusWatcher = null;
            }
        }

        private void LogBitLockerStatus() {
            // Logs both BitLocker states at the start of a scan, for diagnostics only; the results
            // are not stored.
            string message = BitLocker.IsBitLockerOperationInProgress() ? "BitLocker operation is in progress on at least one OS volume" : "BitLocker operation is not in progress on any OS volume";
            _logger.Info( message );
            message = BitLocker.IsBitLockerEnabled() ? "BitLocker is enabled on at least one OS volume" : "BitLocker is not enabled on any OS volume";
            _logger.Info( message );
        }

        /// <summary>
        /// Initialize()
        ///
        /// Method required to be called for initialization of a UpdateViewModel
        /// since having the constructor call these things would lead to the recursive call of ViewModelLocator constructor.
        /// </summary>
        public void Initialize() {
            // Only the first call does anything; later calls return without touching state.
            if ( true == _isInitialized ) {
                return;
            }

            _isInitialized = true;

            // Dispatcher.CurrentDispatcher belongs to the calling thread, so this must be called
            // on the UI thread for the later Shutdown calls to marshal correctly.
            _uiDispatcher = Dispatcher.CurrentDispatcher;

            StartOver();

            // A pending restart blocks every other flow, including resuming a service operation.
            if ( IsRequiredRestartPending() ) {
                return;
            }

            CheckForServiceOperationInProgress();
        }

        private bool IsRequiredRestartPending() {
            try {                
                // Asks the service state monitor whether a reboot is outstanding; if so, the view
                // switches to Restart_Pending and later install summaries treat a restart as
                // required.
                if ( ServiceStateMonitor.IsRebootNeeded( StateMonitorFactory.GetInstance().CurrentServiceState ) ) {
                    _isRestartRequired = true;
                    State = GUIUpdateProcessState.Restart_Pending;
                    DateTime showAddPrescribedMessage = ServiceCfg.PrescribedUpdateRebootPending;
                    // The reminder window in minutes is the largest value of
                    // PrescribedRemindMeLaterInterval plus one; Enum.GetValues returns values
                    // sorted by magnitude, so the last element is the largest. Example: a largest
                    // value of N gives a window of N + 1 minutes.
                    int remindMeLaterDefineValue = ( int ) Enum.GetValues(typeof(PrescribedRemindMeLaterInterval)).GetValue(Enum.GetValues(typeof(PrescribedRemindMeLaterInterval)).Length-1) +1;
                    // DateTime.MinValue means no prescribed-reboot time was recorded, so the
                    // generic restart note is shown.
                    if (showAddPrescribedMessage != DateTime.MinValue) {
                        // Within the window, the note shows when the reminder ends, that is the
                        // recorded time plus the window; once the window has passed, the generic
                        // note is shown.
                        if ((DateTime.Now.Subtract(showAddPrescribedMessage).TotalMinutes) < remindMeLaterDefineValue ){
                            DateTime reminderTime = showAddPrescribedMessage.AddMinutes(remindMeLaterDefineValue);
                            WarningMessage = string.Format((string)App.Current.FindResource("localSystemRestartRequireForPrescribedUpdatedNote"), reminderTime);
                        }
                        else {
                            WarningMessage = ( string ) App.Current.FindResource( "localSystemRestartRequiredNote" );
                        }
                    }
                    else {
                        WarningMessage = ( string ) App.Current.FindResource( "localSystemRestartRequiredNote" );
                    }                    

                    // An unattended run whose default window is minimized cannot go further, so
                    // the app exits with code 1.
                    if ( ( WindowState ) DUCfg.DefaultWindowState == WindowState.Minimized && App.IsRunningUnattended ) {
                        App.Current.Shutdown( 1 );
                    }

                    return true;
                }
            }
            catch ( Exception exception ) {
                _logger.Error( "Exception occurred while checking if a required restart is pending.", exception );
            }

            // Returning false on an exception lets callers carry on as if no restart were pending.
            return false;
        }

        private void CheckForServiceOperationInProgress() {
            try {
                if ( IsRequiredRestartPending() ) {
                    return;
                }

                ServiceStateMonitor monitor = StateMonitorFactory.GetInstance();

                // An idle service leaves nothing to resume.
                if ( false == monitor.IsBusy ) {
                    _logger.Debug( "No operation is in progress" );
                    return;
                }

                _logger.Debug( monitor.BusyStateInfo);

                // Operations started by a schedule are not picked up by this window.
                if ( monitor.ScheduledAction == true) {
                    _logger.Debug( "A scheduled action is in progress, a continued experience is not applicable" );
                    return;
                }

                string operationOwner = monitor.GetBusyProperty( "Owner" );

                // Only operations whose Owner matches this app's name are resumed; a null owner
                // fails the == true test and is ignored.
                if ( operationOwner?.Equals( App.AppInfo.Name) == true ) {
                    ContinueUiExperienceOfOperationIfApplicable();
                }
                else {
                    _logger.Debug( "Ignoring the " + monitor.OperationName + " operation because it is owned by another application (" + operationOwner + ")" );
                }
            }
            catch ( Exception exception ) {
                _logger.Error( "Error occurred while checking the operation status of the service.", exception );
            }
        }

        private void ContinueUiExperienceOfOperationIfApplicable() {
            try {
                ServiceStateMonitor monitor = StateMonitorFactory.GetInstance();

                // Resumes only a scan or an apply that is not already being canceled; any other
                // operation is logged and left alone.
                if ( "GetApplicableUpdatesData".Equals( monitor.OperationName ) ) {
                    if (monitor.ProgressCancelRequested ) {
                        _logger.Debug("Ignoring the " + monitor.OperationName + " operation because it is being canceled.");
                    }
                    else {
                        _logger.Info( "Pick up at the current stage of the " + monitor.OperationName + " operation." );
                        // Setting the flag first makes DoCheckForUpdates skip
                        // BlockOnOperationInProgress and makes GetApplicableUpdates monitor the
                        // running scan instead of starting a new one.
                        _isGetApplicableUpdatesOperationInProgress = true;
                        DoCheckForUpdates();
                    }
                }
                else if ( "ApplyUpdates".Equals( monitor.OperationName ) ) {
                    if(monitor.ProgressCancelRequested ) {
                        _logger.Debug("Ignoring the " + monitor.OperationName + " operation because it is being canceled.");
                    }
                    else { 
                        _logger.Info("Pick up at the current stage of the " + monitor.OperationName + " operation.");
                        ProcessInProgressApplyUpdatesOperation();
                    } 
                }
                else {
                    _logger.Info( "Ignoring the " + monitor.OperationName + " operation." );
                }
            }
            catch ( Exception exception ) {
                _logger.Error( "Error occurred while attempting to continue the UI experience of an operation.", exception );
            }
        }

        private void ProcessInProgressApplyUpdatesOperation() {
            // Without the original request data the selected list cannot be rebuilt, so the
            // running apply is not resumed.
            if ( false == PopulateViewModelDataForApplyUpdatesOperation() ) {
                _logger.Warn( "Failed to populate view model data. Cannot pick up at the current stage of the operation." );
                return;
            }

            // Makes DoDownloadAndInstall skip the busy check and makes ApplyApplicableUpdates
            // monitor the running apply.
            _isApplyUpdatesOperationInProgress = true;
            DoDownloadAndInstall();
        }

        private bool PopulateViewModelDataForApplyUpdatesOperation() {
            try {
                var operationRequest = GetApplyUpdatesOperationRequest();

                if ( operationRequest == null ) {
                    _logger.Warn( "Unable to get valid operation request data from the service." );
                    return false;
                }

                // An empty component list is treated like a missing request, since there is
                // nothing to show or install.
                if ( operationRequest.UpdateComponents == null || operationRequest.UpdateComponents.Any() == false ) {
                    _logger.Warn( "The update components list in the operation request data from the service is null or empty." );
                    return false;
                }

                // Restores the reboot consent and raw packages from the original request, so the
                // resumed screens match what was sent.
                AutoRestart = operationRequest.RebootConsent;
                UpdatesFromService = operationRequest.UpdateComponents;

                AvailableUpdates = ReconstructAvailableUpdatesList(operationRequest.UpdateComponents);                
                if (AvailableUpdates == null) {
                    return false;
                }

                // Writes the backing field directly, without a change notice;
                // PeripheralConnectionMessage exposes it in the download and install states.
                if (AvailableUpdates.Count(update => (update.RequiresPowerAdapter == true && update.IsSelected == true)) > 0 && IsSystemPowerAdapterConnected) {
                    _peripheralConnectionMessage = (string)App.Current.FindResource("localPeripheralConnectionWarningMessage");
                }

                return true;
            }
            catch ( Exception exception ) {
                _logger.Error( "Error occurred while trying to populate the view model data for 'apply updates' operation.", exception );
                return false;
            }
        }

        private UpdatesApplyRequest GetApplyUpdatesOperationRequest() {
            UpdatesApplyRequest operationRequest = null;

            try {
                // Fetches the service's current request through a client; the as cast gives null
                // when the current operation is not an apply request.
                new InstanceHandler(App.AppInfo).ExecuteClient(delegate (UpdateClient T) {

                    operationRequest = T.GetCurrentOperationRequest() as UpdatesApplyRequest;
                },false);

                if ( operationRequest == null ) {
                    _logger.Warn( "Attempt to get the current operation request data from the service returned null." );
                    return null;
                }

                // A request made by another application is rejected, even though the service is
                // busy with it.
                if ( operationRequest.ApplicationName != App.AppInfo.Name ) {
                    _logger.Warn( "Application name " + operationRequest.ApplicationName + " in the operation request data returned by the service does not match the current application name " + App.AppInfo.Name + "." );
                    return null;
                }

                if ( operationRequest.UpdateComponents == null) {
                    _logger.Warn( "The list of update components in the operation request data returned by the service is null." );
                    return null;
                }

                _logger.Info( "Retrieved operation request data from the service. " +
                    string.Format( "Count of update components : {0}, ", operationRequest.UpdateComponents.Count ) +
                    string.Format( "Reboot consent : {0}", operationRequest.RebootConsent ) );
            }
            catch ( Exception exception ) {
                _logger.Error( "Error occurred while getting current operation request data from the service.", exception );
                operationRequest = null;
            }

            return operationRequest;
        }

        private List<UpdateComponentViewModel> ReconstructAvailableUpdatesList(List<PrisaRixPackageInfo> updateComponents) {
            try {
                // Maps packages to ComponentInfo and then to item view models. Unlike LoadUpdates,
                // it neither filters by inventory flag or name nor subscribes to PropertyChanged,
                // so selection changes here do not run dependency handling.
                List<UpdateComponentViewModel> availableUpdates = MapComponentInfoList(updateComponents).ToUpdateComponent();

                // Refreshes the static dock, power and BitLocker flags every item reads, then
                // selects all items, since the request holds only the updates chosen earlier.
                UpdateComponentViewModel.IsDockSelected = true;
                UpdateComponentViewModel.IsPowerAdapterConnected = IsSystemPowerAdapterConnected;
                UpdateComponentViewModel.IsBitLockerOperationInProgress = IsBitLockerOperationInProgress = BitLocker.IsBitLockerOperationInProgress();
                UpdateComponentViewModel.IsBitLockerEnabled = IsBitLockerEnabled = BitLocker.IsBitLockerEnabled();
                UpdateComponentViewModel.IsAutomaticallySuspendBitLockerEnabled = IsAutomaticallySuspendBitLockerEnabled;

                availableUpdates.ForEach( delegate ( UpdateComponentViewModel update ) {
                    update.IsSelected = true;
                } );

                // Recomputes the auto-restart lock message for the rebuilt list.
                CheckIfBiosUpdateRequiresAutoRestart( availableUpdates );

                return availableUpdates;
            }
            catch ( Exception exception ) {
                _logger.Error( "Error occurred while trying to reconstruct the 'available updates' list.", exception );
                return null;
            }
        }

        #endregion
        /// <summary>
        /// Check for updates command
        /// </summary>
        public ICommand CheckForUpdatesCommand {
            get {
                if ( _checkForUpdatesCmd == null ) {
                    // CanCheckForUpdates keeps this disabled while any update operation runs.
                    _checkForUpdatesCmd = new DelegateCommand(
                        DoCheckForUpdates,
                        CanCheckForUpdates,
                        true
                    );
                }
                return _checkForUpdatesCmd;
            }

        }

        public ICommand RetryLastCommand {
            get {
                // Every read of the retry command is logged with a timestamp.
                _logger.Info("Setting the property value of RetryLastCommand: "+ DateTime.Now);
                return _lastCmd;
            }
            private set {
                _logger.Info( "RetryLastCommand: " + value?.ToString() );
                SetProperty( ref _lastCmd, value, nameof( RetryLastCommand ) );
            }
        }

        public ICommand ExitCommand {
            get {
                if ( _exitCommand == null ) {
                    _exitCommand = new DelegateCommand( DoExit );
                }

                return _exitCommand;
            }
        }

        public ICommand SystemRestartCommand {
            get {

                if ( _restartCmd == null ) {
                    // CanSystemRestart disables the command after a failed reboot attempt.
                    _restartCmd = new DelegateCommand(
                        DoSystemRestart,
                        CanSystemRestart
                    );
                }
                return _restartCmd;
            }
        }

        private bool CanSystemRestart() {
            return !_systemRestartFailed;
        }

        public ICommand LaunchBitLockerSettingsCommand {
            get {
                if ( _launchBitLockerSettingsCmd == null ) {
                    _launchBitLockerSettingsCmd = new DelegateCommand(
                        DoLaunchBitLockerSettings
                    );
                }
                return _launchBitLockerSettingsCmd;
            }
        }
        public ICommand SelectAllDockUpdatesCommand {
            get {
                if ( _selectAllDockUpdatesCommand == null ) {
                    _selectAllDockUpdatesCommand = new DelegateCommand<bool>( DoSelectAllDockUpdates );
                }
                return _selectAllDockUpdatesCommand;
            }

        }

        #region methods

        private void DoSelectAllDockUpdates( bool newval ) {
            // Only checking the dock box selects dock updates; unchecking just refreshes with
            // false and leaves the current item selections as they are.
            if (newval) {
                SetAllDockUpdates(newval);
            }

            RefreshUpdateItems( newval );
        }

        private void SetAllDockUpdates(bool newval) {
            // GetDockUpdates returns an empty list rather than null, so the count test alone
            // decides whether anything happens.
            var dockUpdates = GetDockUpdates(AvailableUpdates);

            if (dockUpdates != null && dockUpdates.Count > 0)
            { 
                // Suppresses the per-item change handler while many IsSelected values change; the
                // caller runs the single refresh afterwards.
                _isMultipleSelectionInProgress = true;

                bool canSelectAllCritical = false, canSelectAllSecurity = false, canSelectAllRecommended = false, canSelectAllOptional = false;

                dockUpdates.ForEach(delegate (UpdateComponentViewModel update)
                {
                    update.IsSelected = newval;

                    // Records which urgency groups contain a dock update; each such group is then
                    // selected as a whole below.
                    switch(update.Info.Urgency)
                    { 
                        case ComponentUrgencyType.Critical:
                            canSelectAllCritical = true;
                            break;
                        case ComponentUrgencyType.Recommended:
                            canSelectAllRecommended = true;
                            break;
                        case ComponentUrgencyType.Optional:
                            canSelectAllOptional = true;
                            break;
                        case ComponentUrgencyType.Security:
                            canSelectAllSecurity = true;
                            break;    
                    }                    
                });

                // Example: dock updates in Critical and Recommended select every critical item,
                // while the recommended group follows the dock rule below.
                if (canSelectAllCritical)
                {
                    CriticalList.ForEach(delegate (UpdateComponentViewModel update)
                    {
                        update.IsSelected = true;
                    });
                }

                if (canSelectAllRecommended)
                {

                    // With the dock box checked and a dock update in the recommended group, only
                    // that group's dock items are selected and enabled; its other items keep their
                    // state.
                    if (DockIsChecked && RecommendedList.Any(update => update.Info.IsDockUpdate))
                    {
                        foreach (var update in RecommendedList.Where(item => DockIsChecked).Where(item => item.Info.IsDockUpdate))
                        {
                            update.IsSelected = true;
                            update.IsUpdateEnabled = true;
                        }
                    }
                    else
                    { 
                        RecommendedList.ForEach(delegate (UpdateComponentViewModel update)
                        {
                            update.IsSelected = true;
                        });
                    }
                }

                if (canSelectAllOptional)
                {
                    OptionalList.ForEach(delegate (UpdateComponentViewModel update)
                    {
                        update.IsSelected = true;
                    });
                }

                if (canSelectAllSecurity)
                {
                    SecurityList.ForEach(delegate (UpdateComponentViewModel update)
                    {
                        update.IsSelected = true;
                    });

                }

                // Reset only on the normal path; the caller's RefreshUpdateItems then rebuilds
                // groups and messages once.
                _isMultipleSelectionInProgress = false;
            }
        }

        private bool BlockOnOperationInProgress() {
            try {
                ServiceStateMonitor monitor = StateMonitorFactory.GetInstance();

                // When the service is available the caller may start its own operation, shown by
                // returning false.
                if ( monitor.IsAvailable ) {
                    return false;
                }

                if ( monitor.IsBusy ) {
                    _logger.Info( monitor.BusyStateInfo );
                }

                // Switches to the blocking screen: operation flag on, old messages cleared, then
                // one warning chosen by precedence (restart pending, then self-update, then busy).
                IsUpdateOperationInProgress = true;
                ClearDisplayedMessages();

                ServiceStateMonitor.ServiceStates currentState = monitor.CurrentServiceState;

                if ( IsRequiredRestartPending() ) {
                    WarningMessage = ( string ) App.Current.FindResource( "localSystemRestartRequired" );
                    ProgressText = string.Empty;
                }
                else if ( ServiceStateMonitor.IsSelfOrChainedUpdate( currentState ) ) {
                    WarningMessage = ( string ) App.Current.FindResource( "localSelfUpdateInProgressWarning" );
                    ProgressText = string.Empty;
                }
                else if ( ServiceStateMonitor.IsBusyState( currentState ) ) {
                    WarningMessage = ( string ) App.Current.FindResource( "localOperationInProgressWarning" );
                    // Busy states start the completion text at 0%; MonitorCurrentOperation updates
                    // it from service progress.
                    ProgressText = string.Format( ( string ) App.Current.FindResource( "localOperationCompletionPercentage" ), 0 );
                }
                else {
                    WarningMessage = string.Empty;
                    ProgressText = string.Empty;
                }

                ProgressMinimum = 0;
                ProgressMaximum = 100;

                State = GUIUpdateProcessState.GetBusyUpdate;

                // Monitoring runs on a background task and this returns true at once, so the
                // caller stops its own action.
                Task.Factory.StartNew( () => MonitorCurrentOperation() );

                return true;
            }
            catch ( Exception exception ) {
                _logger.Error( "Error occurred while checking if the service is currently executing an operation.", exception );
                // On error, false lets the caller continue as if the service were free.
                return false;
            }
        }

        private async Task MonitorCurrentOperation() {
            try {
                Progress<OperationProgress> progressReporter = null;
                ServiceStateMonitor.ServiceStates currentState = StateMonitorFactory.GetInstance().CurrentServiceState;

                // A progress reporter is made only for busy states; otherwise null is passed and
                // the bar stays indeterminate. Inside Task.Factory.StartNew there is no
                // synchronization context, so Progress<T> handlers run on pool threads.
                if ( ServiceStateMonitor.IsBusyState( currentState ) ) {
                    progressReporter = new Progress<OperationProgress>();
                    progressReporter.ProgressChanged += ( sender, operationProgress ) => {
                        if ( ( App.Current != null ) && ( operationProgress != null ) ) {
                            // isMainView is false here, so UpdateProgress leaves State on
                            // GetBusyUpdate and builds combined status text.
                            UpdateProgress( operationProgress, false );
                        }
                    };
                }
                else {
                    Activity = ActivityState.Invalid;

                    ProgressIsIndeterminate = true;

                    if( currentState == ServiceStateMonitor.ServiceStates.Initializing )
                    { 
                        ProgressText = ( string ) App.Current.FindResource( "localInitializing" );
                    }
                }

                using ( UpdateClient updateClient = new UpdateClient( App.AppInfo ) ) {

                    // Completes when the service's current operation ends; ConfigureAwait(false)
                    // keeps the rest on a pool thread.
                    await updateClient.MonitorCurrentOperationProgressAsync<OperationResult>( progressReporter, CancellationToken.None ).ConfigureAwait( false );
                }

                WarningMessage = string.Empty;
                InformationMessage = (string ) App.Current.FindResource( "localOperationCompletedInfo" );

                _logger.Info( "Service operation has completed. Service is available now." );
            }
            catch(UpdateOperationCancellationException ) { 
                WarningMessage = string.Empty;
                InformationMessage = ( string ) App.Current.FindResource( "localOperationCompletedInfo" );

                _logger.Info( "Service operation has been canceled. Service is available now." );
            }
            catch ( AggregateException aggregateException ) {
                if ( aggregateException.InnerException is UpdateOperationCancellationException ) {
                    WarningMessage = string.Empty;
                    InformationMessage = ( string ) App.Current.FindResource( "localOperationCompletedInfo" );

                    _logger.Info( "Service operation has been canceled. Service is available now." );
                }
                else {
                    WarningMessage = ( string ) App.Current.FindResource( "localProblemCheckingOperationProgressWarning" );

                    _logger.Error( "Error occurred while checking if the service operation has completed.", aggregateException );
                    _logger.Warn( "Exiting checking for service busy state." );
                }
            }
            catch ( Exception exception ) {
                WarningMessage = ( string ) App.Current.FindResource( "localProblemCheckingOperationProgressWarning" );

                _logger.Error( "Error occurred while checking if the service operation has completed.", exception );
                _logger.Warn( "Exiting checking for service busy state." );
            }
            finally {
                // Runs on every path, so the blocking screen always moves to WorkCompleted.
                State = GUIUpdateProcessState.WorkCompleted;
            }
        }        

        protected void UpdateProgress( OperationProgress operationProgress, bool isMainView ) {
            // Maps each service stage to Activity, progress text and bar mode; with isMainView
            // true it also moves State, while the blocking view keeps its own State.
            switch ( operationProgress.Stage ) {
                case ProgressStage.Initializing:
                    this.Activity = ActivityState.Initializing;
                    ProgressText = ( string ) App.Current.FindResource( "localInitializing" );
                    ProgressIsIndeterminate = true;

                    if ( isMainView ) {
                        State = GUIUpdateProcessState.InitializingUpdate;
                    }
                    break;

                case ProgressStage.LiveUpdate:
                    this.Activity = ActivityState.Initializing;
                    ProgressText = ( string ) App.Current.FindResource( "localLiveUpdate" );
                    ProgressIsIndeterminate = true;

                    if ( isMainView ) {
                        State = GUIUpdateProcessState.InitializingUpdate;
                    }
                    break;

                case ProgressStage.Scanning:
                    this.Activity = ActivityState.Scanning;
                    ProgressText = ( string ) App.Current.FindResource( "localScanningSystem" );
                    ProgressIsIndeterminate = false;
                    ProgressMinimum = 0.0;
                    ProgressMaximum = 100;

                    if ( isMainView ) {
                        State = GUIUpdateProcessState.ScanningSystem;
                    }

                    // Completion is a fraction; for example 0.42 gives a bar value of 42 on the
                    // 0–100 scale set just above.
                    ProgressValue = operationProgress.Completion * 100f;

                    break;

                case ProgressStage.Determining:
                    this.Activity = ActivityState.Determine;
                    ProgressText = ( string ) App.Current.FindResource( "localDetermineUpdates" );
                    ProgressIsIndeterminate = false;
                    ProgressMinimum = 0.0;
                    ProgressMaximum = 100;

                    ProgressValue = operationProgress.Completion * 100f;

                    if ( isMainView ) {
                        State = GUIUpdateProcessState.DetermineNecessaryUpdates;
                    }
                    break;

                case ProgressStage.Downloading:

                    // Activity must be Download before the call below, because
                    // MainDownloadUpdates_Progress returns at once for any other activity.
                    this.Activity = ActivityState.Download;

                    ProgressIsIndeterminate = false;
                    ProgressMinimum = 0.0;
                    ProgressMaximum = 100;

                    MainDownloadUpdates_Progress( new DownloadProgress( operationProgress.CurrentItem, operationProgress.TotalItem,
                        operationProgress.BytesDownloaded, operationProgress.TotalBytesToDownload ), isMainView );

                    if ( isMainView ) {
                        State = GUIUpdateProcessState.DownloadingUpdate;
                    } 
                    break;

                case ProgressStage.InstallPrepare:
                    // The same resource feeds both texts; trailing periods are trimmed only for
                    // the status line. Activity is left as it was for this stage.
                    InstallingStatus = ( ( string ) App.Current.FindResource( "localCreatingRestorePoint" ) ).TrimEnd( '.' );
                    ProgressText = ( string ) App.Current.FindResource( "localCreatingRestorePoint" );
                    ProgressIsIndeterminate = true;

                    if ( isMainView ) {
                        State = GUIUpdateProcessState.InstallingUpdates;
                    }
                    break;

                case ProgressStage.Installing:

                    this.Activity = ActivityState.Install;
                    ProgressIsIndeterminate = true;

                    // The install status is formatted with the current item number and the total
                    // item count.
                    InstallingStatus = string.Format( ( string ) App.Current.FindResource( "localInstallingUpdates" ),
                        operationProgress.CurrentItem, operationProgress.TotalItem );

                    if ( isMainView ) {
                        // The main view shows only the item name, since it displays
                        // InstallingStatus separately; the blocking view gets both in one line.
                        ProgressText = operationProgress.ItemName;
                        State = GUIUpdateProcessState.InstallingUpdates;
                    }
                    else {
                        ProgressText = InstallingStatus + " (" + operationProgress.ItemName + ")";
                    }
                    
                    break;
            }
        }

        public ICommand ExitBlockingCommand {
            get {
                if ( _exitBlockingCmd == null ) {
                    _exitBlockingCmd = new DelegateCommand( DoExitBlocking );
                }

                return _exitBlockingCmd;
            }
        }

        public void DoExitBlocking() {

            // Leaves the blocking screen and clears the operation flag and messages, without
            // waiting for the service.
            IsUpdateOperationInProgress = false;
            WarningMessage = string.Empty;
            InformationMessage = string.Empty;
            ResolutionMessage = string.Empty;
            State = GUIUpdateProcessState.MainScreen;
        }

        private void DoCheckForUpdates() {
            try {
                // A pending restart stops the scan before anything else.
                if ( IsRequiredRestartPending() ) {
                    return;
                }

                // A resumed scan skips the busy check, since the service is busy with this very
                // scan.
                if (!_isGetApplicableUpdatesOperationInProgress && BlockOnOperationInProgress()) {
                    return;
                }
                // From here on the run is treated as attended, which changes the exit logic in
                // CheckForUpdatesFinish.
                App.IsRunningUnattended = false;

                _logger.Info( "Check for latest updates" );

                IsUpdateOperationInProgress = true;

                this.LogBitLockerStatus();

                // Not awaited; CheckForUpdatesStartAsync is async void and logs its own
                // exceptions.
                CheckForUpdatesStartAsync();
            }
            catch ( Exception exception ) {
                _logger.Error( "Exception Occurred.", exception );
            }
        }

        private async void CheckForUpdatesStartAsync() {
            try {
                _logger.Info( "Checking for latest updates" );

                // Points the retry command at check-for-updates and re-enables cancel for this
                // run.
                RetryLastCommand = CheckForUpdatesCommand;
                _cancelInProgress = false;
                WarningMessage = string.Empty;

                await GetApplicableUpdates();
            }
            catch ( Exception ex ) {
                _logger.Error( "Exception Occurred.", ex );
            }
        }
        
        private async Task GetApplicableUpdates() {
            _logger.Info( "GetApplicableUpdates started" );
            // Shared between the progress handler and the code below, so a cancel finished in one
            // place is not finished again as an error.
            bool cancelOperationCompleted = false;
            List<ComponentInfo> updates = new List<ComponentInfo>();
            using ( CancellationTokenSource tokenSource = new CancellationTokenSource() ) {
                Progress<OperationProgress> progress = new Progress<OperationProgress>();

                try {
                    // Normal statuses update the main view. A cancel request not yet done starts
                    // the cancel UI; a completed cancel finishes through
                    // CancelMaintenanceOperation_Callback; a fault empties the list and finishes
                    // with Error. A status that is both faulted and cancel-requested takes a
                    // cancel branch.
                    progress.ProgressChanged += ( sender, status ) => {
                        if ( !status.IsCancellationRequested && !status.IsFaulted ) {
                            this.UpdateProgress( status, true );
                        }
                        else if ( status.IsCancellationRequested && !status.IsCanceled ) {
                            _logger.Info( "Canceling Update Operation" );
                            this.DoCancelMaintenanceOperation();
                            return;
                        }
                        else if ( status.IsCanceled ) {
                            cancelOperationCompleted = true;
                            this.CancelMaintenanceOperation_Callback();
                        }
                        else if ( status.IsFaulted ) {
                            _logger.Info( "Finishing the Check for Updates" );
                            Activity = ActivityState.Invalid;
                            AvailableUpdates = new List<UpdateComponentViewModel>();
                            CheckForUpdatesFinish( FinishStatus.Error );
                        }
                        return;
                    };

                    ExtendedApplicableUpdatesData applicableUpdates = null;

                    InstanceHandler ih = new InstanceHandler( App.AppInfo );
                    // The resume path monitors the running scan; otherwise a new scan starts with
                    // this method's token. The .Result calls block the client task and wrap
                    // failures in AggregateException, which the handler below unwraps.
                    if (_isGetApplicableUpdatesOperationInProgress) {
                        await ih.ExecuteClientTask(T => {
                            applicableUpdates =
                               T.MonitorCurrentOperationProgressAsync<ExtendedApplicableUpdatesData>(progress,
                                       System.Threading.CancellationToken.None).Result;
                        }, false);
                    } else {
                          await ih.ExecuteClientTask(T => {
                            applicableUpdates = T.GetApplicableUpdatesDataAsync(tokenSource.Token, progress,
                                null, null, null, null).Result;
                        }, true ); 
                    }
                    ScanUtil.LogExtendedScanResults( applicableUpdates, null );

                    // Only a SUCCESS return code loads the list; the raw packages are kept for
                    // building the install request later.
                    if ( applicableUpdates.GetReturnCode() == ExtendedApplicableUpdatesData.ScanReturnCodes.SUCCESS ) {
                        UpdatesFromService = applicableUpdates.PdkUpdates;
                        DetermineUpdates_Complete( MapComponentInfoList( UpdatesFromService ) );
                    }
                    else {
                        // Any other return code finishes as Error with the scan data, unless a
                        // cancel already finished the run.
                        if (!cancelOperationCompleted) {
                            CheckForUpdatesFinish( FinishStatus.Error, applicableUpdates );
                        }

                    }
                }
                catch ( UpdateOperationCancellationException ) {
                    // Cancel exceptions run the cancel UI, clear the in-progress flag so later
                    // cancels work, and then finish by the current Activity.
                    _logger.Warn( "Operation canceled" );
                    cancelOperationCompleted = true;
                    DoCancelMaintenanceOperation();
                    _cancelInProgress = false;
                    this.CancelMaintenanceOperation_Callback();
                }
                catch ( AggregateException exception ) {
                    if ( exception.InnerException is UpdateOperationCancellationException ) {
                        _logger.Warn("Operation Canceled");
                        cancelOperationCompleted = true;
                        DoCancelMaintenanceOperation();
                        _cancelInProgress = false;
                        this.CancelMaintenanceOperation_Callback();
                    }
                    else {
                        // Other inner exceptions go to the failure handler, which tells network
                        // errors apart from general ones.
                        OnDeterminingUpdateFailed( exception );
                    }
                }
                catch ( Exception exception ) {
                    OnDeterminingUpdateFailed( exception );
                }
            }
        }

        /// <summary>
        /// Runs on a timer thread every 30 seconds; once the deadline has passed the timer is
        /// disposed and the restart starts.
        /// </summary>
        private void SystemRestartCountDown( object state = null) {
            try {
                if ( DateTime.Now > _restartAfterTime ) {
                    _timerRestartCountdown.Dispose();
                    DoSystemRestart();
                }
                else {
                    TimeSpan remainingTime = _restartAfterTime - DateTime.Now;
                    // TimeSpan.Minutes is the minutes part, so 4 minutes 50 seconds shows 4, and
                    // anything under a minute shows the few-seconds text.
                    if ( remainingTime.Minutes == 0 ) {
                        this.AutoRestartMessage = ( string ) App.Current.FindResource( "localAutomaticRebootFewSec" );
                    }
                    else {
                        this.AutoRestartMessage = string.Format( ( string ) App.Current.FindResource( "localNumAutomaticRebootMinutes" ), remainingTime.Minutes );
                    }
                }
            }
            catch ( Exception ex ) {
                _logger.Error( "Error Occurred", ex );
                // Reports any error to the main view model as an application error.
                App.Current.ViewModelLocator.MainViewModel.ApplicationError( ApplicationErrorType.ApplicationError, false );
            }
        }

        private void DoSystemRestart() {
            try {
                if ( Reboot() ) {
                    _logger.Info( "DoSystemRestart" );

                    // Shutdown is marshalled to the UI dispatcher, because this can be reached
                    // from the countdown timer thread.
                    _uiDispatcher.Invoke( ()=>App.Current.Shutdown() );

                }
                else {
                    _logger.Info( "Reboot error" );
                    // A failed reboot disables the restart command, clears the countdown text and
                    // shows a reboot error.
                    _systemRestartFailed = true;
                    AutoRestartMessage = string.Empty;
                    WarningMessage = ( string ) App.Current.FindResource( "localRebootError" );
                }
            }
            catch ( Exception ex ) {
                _logger.Error( "Error Occurred.", ex );
            }
        }

        private bool Reboot() {
            IWin32_OperatingSystem os;
            // Gets an IWin32_OperatingSystem from the pool entry named in the call; the handle is
            // disposed afterwards, and any exception from Reboot is turned into false.
            using ( ServiceFactoryPool.Get( "WindowsManagement.Principal" ).Create<IWin32_OperatingSystem>( out os ) ) {
                try {
                    _logger.Info( "System Rebooting" );
                    os.Reboot();
                    return true;
                }
                catch ( Exception ex ) {
                    _logger.Error( "Error Occurred.", ex );
                    return false;
                }
            }
        }

        private void DoLaunchBitLockerSettings() {
            try {
                // Opens the BitLocker page of Control Panel through control.exe.
                Process.Start( "control.exe", "/name Microsoft.BitLockerDriveEncryption" );
            }
            catch ( Exception exception ) {
                // The file name and arguments are attached to the exception data so the log shows
                // the exact command.
                exception.Data.Add( "FileName","control.exe");
                exception.Data.Add( "Args", "/name Microsoft.BitLockerDriveEncryption" );
                _logger.Error( "Exception occurred while trying to launch the BitLocker settings page of the Control Panel.", exception );
            }
        }

        /// <summary>
        /// Cancel the current maintenance operation
        /// </summary>
        private async void CancelMaintenanceOperation() {
            // Updates the UI first and then asks the service to cancel; the service later confirms
            // through a canceled progress status or a cancellation exception, and that drives the
            // finish.
            DoCancelMaintenanceOperation();
            await new InstanceHandler(App.AppInfo).ExecuteClientTask(T => {
                T.CancelCurrentOperation();
            }, false);
        }

        private void CancelMaintenanceOperation_Callback() {
            try {
                _logger.Info( "CancelMaintenanceOperation_Callback from Activity:" + Activity);

                // Activity decides which finish applies: scan phases end the scan as canceled, and
                // download or install phases end the apply as canceled. Any other activity,
                // including Invalid, is ignored, so Activity must still show the phase when the
                // cancel completes.
                switch ( Activity ) {
                    case ActivityState.Initializing:
                    case ActivityState.Scanning:
                    case ActivityState.Determine:
                        CheckForUpdatesFinish( FinishStatus.Canceled );
                        break;

                    case ActivityState.Download:
                    case ActivityState.Install:
                    case ActivityState.DownloadFailed:
                    case ActivityState.InstallFailed:
                        InstallUpdatesFinished( FinishStatus.Canceled );
                        break;
                    default:
                        break;
                }
            }
            catch ( Exception exception ) {
                _logger.Info( "Exception Occurred.", exception );
            }
        }

        protected void PostMainDetrmineUpdates_Complete_InvalidSystem() {
            // FinishStatus.InvalidSystem matches no case in CheckForUpdatesFinish, so it finishes
            // like a success with no selected updates and can trigger the minimized-window exit.
            Task.Factory.StartNew( () => {
                CheckForUpdatesFinish( FinishStatus.InvalidSystem );
            } );
        }

        /// <summary>
        /// Common function that finished the Check for Update functionality
        /// </summary>
        /// <param name="extendedApplicableUpdatesData">Optional Diagnostic data</param>
        private void CheckForUpdatesFinish( FinishStatus status, ExtendedApplicableUpdatesData extendedApplicableUpdatesData = null) {

            try {
                _logger.Info( "Finishing the Latest Update Check and current status is " + status );

                // Both scan flags are cleared first, so a resumed scan's flag does not carry into
                // later runs.
                IsUpdateOperationInProgress = false;
                _isGetApplicableUpdatesOperationInProgress = false;
                ReturnCodes appReturnCode = ReturnCodes.Success;
                int count = 0;
                switch ( status ) {
                    case FinishStatus.Success:
                        // On success the groups are rebuilt with the dock box checked, and the
                        // selected updates are counted for the exit decision below.
                        RefreshUpdateItems( true );
                        count = AvailableUpdates?.Count( update => update.IsSelected == true) ?? 0;
                        break;
                    case FinishStatus.Error:
                        State = GUIUpdateProcessState.MainErrorNotice;
                        if ( extendedApplicableUpdatesData != null ) {
                            DisplayScanResult( extendedApplicableUpdatesData );
                        }
                        appReturnCode = ReturnCodes.FatalError;
                        break;
                    case FinishStatus.NetworkingError:
                        State = GUIUpdateProcessState.MainErrorNotice;
                        if ( extendedApplicableUpdatesData !=  null ) {
                            this.DisplayAuxiliaryResult( extendedApplicableUpdatesData );
                        }
                        appReturnCode = ReturnCodes.FatalError;
                        break;
                    case FinishStatus.Canceled:
                        _cancelInProgress = false;
                        State = GUIUpdateProcessState.MainScreen;
                        break;
                }

                // Fatal results stop here, before the exit logic and before Activity is reset.
                if ( appReturnCode == ReturnCodes.FatalError ) {
                    return;
                }

                // Both inner branches exit when count is 0, so any minimized non-fatal finish with
                // nothing selected, a cancel included, shuts the app down with the success code.
                // Example: a minimized window whose scan selects 3 updates stays open.
                if ( (WindowState)DUCfg.DefaultWindowState == WindowState.Minimized ) {
                    if ( App.IsRunningUnattended && Settings.Schedule.AutomationMode == Constants.AutomationModes.Full ) {
                        if ( count == 0 ) {
                            _uiDispatcher.Invoke( () => App.Current.Shutdown( ( int ) appReturnCode ) );
                        }
                    }
                    else if ( count == 0 ) {
                        _uiDispatcher.Invoke( () => App.Current.Shutdown( ( int ) appReturnCode ) );
                    }
                }
                
                Activity = ActivityState.Invalid;
            }
            catch ( Exception exception ) {
                _logger.Error( "Exception Occurred.", exception );
            }
        }

        private void DisplayScanResult( ExtendedApplicableUpdatesData extendedApplicableUpdatesData) {
            // Turns each scan return code into explanatory text; download failures and unknown
            // codes also get a resolution hint. Auxiliary flags are checked afterwards in every
            // case.
            switch (extendedApplicableUpdatesData.GetReturnCode()) {
                case ExtendedApplicableUpdatesData.ScanReturnCodes.SERVICETAG_NOT_FOUND: {
                        ScanResult = ResourceLookUps.LoadResource<string>("localScanNoSystemID", App.Current);
                        break;
                    }
                case ExtendedApplicableUpdatesData.ScanReturnCodes.NO_UPDATES_FOR_SYSTEM: {
                        ScanResult = ResourceLookUps.LoadResource<string>("localScanSystemNotSupportedByAvailableCatalogs", App.Current);
                        break;
                    }
                case ExtendedApplicableUpdatesData.ScanReturnCodes.CATALOG_NOT_APPLICABLE_TO_SYSTEM: {
                        ScanResult = ResourceLookUps.LoadResource<string>("localScanSystemNotSupportedByCatalogs", App.Current);
                        break;
                    }
                case ExtendedApplicableUpdatesData.ScanReturnCodes.COLLECTION_FAILED: {
                        ScanResult = ResourceLookUps.LoadResource<string>("localScanInventoryCollectionFailed", App.Current);
                        break;
                    }
                case ExtendedApplicableUpdatesData.ScanReturnCodes.ALL_CATALOGS_FAILED: {
                        ScanResult = ResourceLookUps.LoadResource<string>("localScanDownloadError", App.Current);
                        ResolutionMessage = (string)App.Current.FindResource("localScanDownloadErrorResolution");
                        break;
                    }
                default: {
                        ScanResult = ResourceLookUps.LoadResource<string>("localCheckForUpdatesErrorWarningMessage", App.Current);
                        ResolutionMessage = (string)App.Current.FindResource("localScanDownloadErrorResolution");
                        break;
                    }
            }
            DisplayAuxiliaryResult(extendedApplicableUpdatesData);
        }
        private void DisplayAuxiliaryResult( ExtendedApplicableUpdatesData extendedApplicableUpdatesData) {
            // Only one auxiliary message is shown, with a networking error first, then a failed
            // security check, then FIPS; only the networking message goes to WarningMessage.
            if ( extendedApplicableUpdatesData.TestAnyAuxiliaryFlags( ExtendedApplicableUpdatesData.AuxiliaryScanCodes.NETWORKING_ERROR ) ) {
                WarningMessage = ResourceLookUps.LoadResource<string>("localNetworkConnectionErrorMessage", App.Current);
            }
            else {
                if (extendedApplicableUpdatesData.TestAnyAuxiliaryFlags(ExtendedApplicableUpdatesData.AuxiliaryScanCodes.SECURITY_CHECK_FAILED)) {
                    AuxilaryScanMessages = ResourceLookUps.LoadResource<string>("localScanSystemSecurityError", App.Current);
                }
                else {
                    if ( extendedApplicableUpdatesData.TestAnyAuxiliaryFlags( ExtendedApplicableUpdatesData.AuxiliaryScanCodes.FIPS_IN_USE ) ) {
                        AuxilaryScanMessages = ResourceLookUps.LoadResource<string>( "localScanFIPSWarning", App.Current );
                    }
                }
            }
        }

        private void InstallUpdatesFinished( FinishStatus status ) {
            _logger.Info( "Finished installing the updates with status" + status.ToString() );

            // Resets common to every outcome: the operation flag, the spinner and the peripheral
            // warning.
            IsUpdateOperationInProgress = false;
            ProgressTextSpinnerIsVisible = false;
            PeripheralConnectionMessage = string.Empty;
            string cancelInstallationMsg = string.Empty;

            switch ( status ) {
                case FinishStatus.Success:

                    // Success picks the restart or no-restart summary screen and stores the counts
                    // gathered from the service results.
                    if ( this._isRestartRequired ) {
                        State = GUIUpdateProcessState.UpdatesApplied;
                    }
                    else {
                        State = GUIUpdateProcessState.UpdatesAppliedNoRestart;
                    }

                    UpdateResult = new UpdateResult( this._numberOfInstallUpdates,
                                                     this._numberOfInstallSuccessful,
                                                     this._numberOfInstallFailed,
                                                     this._isRestartRequired );
                    break;

                case FinishStatus.Error:
                    State = GUIUpdateProcessState.DisplayErrorWarning;
                    WarningMessage = ( string ) App.Current.FindResource( "localInstallUpdatesErrorWarningMessage" );
                    ResolutionMessage = (string)App.Current.FindResource("localInstallUpdatesErrorWarningMessageResolution");
                    break;
                case FinishStatus.NetworkingError:
                    State = GUIUpdateProcessState.DisplayErrorWarning;
                    WarningMessage = ( string ) App.Current.FindResource( "localNetworkConnectionErrorMessage" );
                    break;
                case FinishStatus.Canceled:
                    _cancelInProgress = false;
                    cancelInstallationMsg = (string)App.Current.FindResource( "localInstallationCancelled" );
                    // A cancel during install is shown as a partial success with the counts so
                    // far; the cancel text stays only if the one-time warning was shown.
                    switch (Activity) {
                        case ActivityState.Install:
                            if (this._isRestartRequired) {
                                State = GUIUpdateProcessState.UpdatesApplied;
                            } else {
                                State = GUIUpdateProcessState.UpdatesAppliedNoRestart;
                            }

                            this.UpdateResult = new UpdateResult(this._numberOfInstallUpdates,
                                this._numberOfInstallSuccessful,
                                this._numberOfInstallFailed,
                                this._isRestartRequired);
                            if (IsShowCancelWarning) {
                                WarningMessage = cancelInstallationMsg;
                            } else {
                                WarningMessage = string.Empty;
                            }
                            break;

                        case ActivityState.Download:
                        case ActivityState.DownloadFailed:
                        case ActivityState.InstallFailed:
                            // A canceled resumed apply goes back to the main screen; otherwise the
                            // list is refreshed and the user returns to review, or to reapply in
                            // notification mode.
                            if( _isApplyUpdatesOperationInProgress ) {
                                _logger.Info("Install operation was canceled. Launching back into 'Welcome' screen rather than 'Selected Updates' screen.");
                                State = GUIUpdateProcessState.MainScreen;
                            } else {
                                this.RefreshUpdateItems(_dockIsChecked);
                                if (App.Current.IsNotification) {
                                    State = GUIUpdateProcessState.ReapplyUpdates;
                                } else {
                                    State = GUIUpdateProcessState.ReviewUpdates;
                                }
                            }
                            break;
                    }

                    break;
            }

            DateTime showAddPrescribedMessage = ServiceCfg.PrescribedUpdateRebootPending;
            // Same reminder window as in IsRequiredRestartPending: the largest enum value plus
            // one, in minutes.
            int remindMeLaterDefineValue = (int)Enum.GetValues(typeof(PrescribedRemindMeLaterInterval)).GetValue(Enum.GetValues(typeof(PrescribedRemindMeLaterInterval)).Length - 1) + 1;
            // Automatic restart uses Settings.Schedule.RebootWait minutes. Example: 5 sets the
            // deadline 5 minutes ahead; the first tick is 30 seconds later and ticks repeat every
            // 30 seconds, so the restart can come up to 30 seconds late.
            if ( this._isRestartRequired && this.AutoRestart ) {
                int autoRestartTime = ( int ) Settings.Schedule.RebootWait;
                _restartAfterTime = DateTime.Now.AddMinutes( autoRestartTime );
                this.AutoRestartMessage = string.Format( ( string ) App.Current.FindResource( "localNumAutomaticRebootMinutes" ), autoRestartTime );
                // Any earlier countdown timer is disposed first, so only one countdown runs.
                _timerRestartCountdown?.Dispose();
                _timerRestartCountdown = new System.Threading.Timer( SystemRestartCountDown, null, 30000, 30000 );
            }
            else if (this._isRestartRequired && showAddPrescribedMessage != DateTime.MinValue) {
                if ((DateTime.Now.Subtract(showAddPrescribedMessage).TotalMinutes) < remindMeLaterDefineValue ){
                    DateTime reminderTime = showAddPrescribedMessage.AddMinutes(remindMeLaterDefineValue);
                    PrescribedUpdateRebootMessage = string.Format((string)App.Current.FindResource("localSystemAutoRebootMessage"), reminderTime);
                }
            }

            if (this._hasPendingSelfUpdate) {
                // The self-update warning depends on whether other updates were installed in the
                // same run.
                if (this._numberOfInstallUpdates > 1) {
                    this.SelfUpdatePendingWarningMessage = (string)App.Current.FindResource( "localPendingSelfUpdateWithOtherUpdatesWarning" );
                }
                else {
                    this.SelfUpdatePendingWarningMessage = (string)App.Current.FindResource( "localPendingSelfUpdateWithNoOtherUpdatesWarning" );
                }
            }

            // Activity and the resume flag are reset only here, after the branches above have read
            // them.
            Activity = ActivityState.Invalid;
            _isApplyUpdatesOperationInProgress = false;
        }

        private void DoCancelMaintenanceOperation() {
            // Repeated cancel requests are ignored until a finish path clears the flag.
            if( this._cancelInProgress == true ) {
                return;
            }
            
            try {
                App.IsRunningUnattended = false;

                // A new InventoryComponentUpdate replaces the previous one each time a cancel
                // begins.
                this._liveUpdate = new InventoryComponentUpdate( this._completedCallback, this._fatalErrorCallback );

                WarningMessage = string.Empty;
                AuxilaryScanMessages = string.Empty;
                PrerequisiteMessage = string.Empty;
                this.PowerAdapterMessage = string.Empty;
                this.DockSelectedMessage = string.Empty;
                this.PeripheralConnectionMessage = string.Empty;
                this.SelfUpdateFoundInfoMessage = string.Empty;

                // The indeterminate bar with the canceling text stays until the service confirms
                // the cancel.
                this.ProgressText = (string)App.Current.FindResource("localCancelling");
                this.ProgressIsIndeterminate = true;

                this.ResolutionMessage = string.Empty;

                // Set last, so a failure above leaves the cancel able to be tried again.
                _cancelInProgress = true;
            }
            catch ( Exception exception ) {
                _logger.Info( "Exception Occurred.", exception );
            }
        }

        private void StartOver() {
            try {
                _logger.Info( "Application Start Over" );

                _cancelInProgress = false;

                // Only the Default state moves to MainScreen, so a state set earlier survives a
                // later start-over.
                if ( State == GUIUpdateProcessState.Default ) {
                    State = GUIUpdateProcessState.MainScreen;
                }
                this.ProgressText = string.Empty;

            }
            catch ( Exception ex ) {
                _logger.Error( "Exception Occurred.", ex );
            }

        }

        private void DoSelectAllCriticalUpdates( bool newValue ) {
            // All four select-all commands go to SetUpdates with their group's urgency.
            SetUpdates( newValue, true, ComponentUrgencyType.Critical );
        }

        private void DoSelectAllSecurityUpdates( bool newValue ) {
            SetUpdates( newValue, true, ComponentUrgencyType.Security );
        }

        private void DoSelectAllRecommendedUpdates( bool newValue ) {
            SetUpdates( newValue, true, ComponentUrgencyType.Recommended );
        }

        private void DoSelectAllOptionalUpdates( bool newValue ) {
            SetUpdates( newValue, true, ComponentUrgencyType.Optional );
        }

        private void SetUpdates( bool newValue, bool configOnly, ComponentUrgencyType componentUrgency ) {
            List<UpdateComponentViewModel> updates = GetUpdates( AvailableUpdates, componentUrgency );
            // With the dock box checked and a dock update in Recommended, the requested group is
            // cleared and only the recommended dock items are selected. Otherwise every item in
            // the group is selected whatever the checkbox value. The bulk flag is not set, so each
            // change runs the item handler.
            if ( DockIsChecked && RecommendedList.Any(update => update.Info.IsDockUpdate)) {
                updates.ForEach( delegate ( UpdateComponentViewModel update ) {
                    update.IsSelected = false;
                } );

                foreach ( var update in RecommendedList.Where( item => DockIsChecked ).Where( item => item.Info.IsDockUpdate ) ) {
                    update.IsSelected = true;
                }
            }
            else {
                updates.ForEach( delegate ( UpdateComponentViewModel update ) {
                    update.IsSelected = true;
                } );
            }
        }

        private List<UpdateComponentViewModel> GetUpdates( List<UpdateComponentViewModel> updates, 
        ComponentUrgencyType componentUrgency ) {
            // Filters by urgency into a new list, so callers can change the result without
            // touching AvailableUpdates.
            return updates.FindAll( delegate ( UpdateComponentViewModel update ) {
                return ( update.Info.Urgency == componentUrgency );
            } );
        }

        private void RefreshUpdateItems( bool isChecked = true ) {

            try {

                _logger.Info( "Refresh the Updated Downloads " );

                // Every message is cleared first and then rebuilt from the current list and
                // selection.
                ClearDisplayedMessages();

                // An empty or missing list shows the up-to-date text on the notice screen and
                // skips the rest.
                if ( AvailableUpdates == null || !AvailableUpdates.Any() ) {
                    State = GUIUpdateProcessState.MainErrorNotice;

                    ScanResult = ResourceLookUps.LoadResource<string>( "localSystemUpToDate", App.Current );
                    return;
                }

                if (GetSelected(AvailableUpdates).Any( update => update.IsPrerequisite )) {
                    PrerequisiteMessage = ResourceLookUps.LoadResource<string>( "localPrereqFoundWarning", App.Current );
                }
                else {
                    PrerequisiteMessage = string.Empty;
                }

                // The dock section is hidden unless dock updates exist; DockIsChecked goes through
                // its setter, which can refuse the value.
                DockIsVisible = false;
                var dockUpdates = GetDockUpdates( AvailableUpdates );

                if ( dockUpdates != null && dockUpdates.Count > 0 ) {
                    DockIsVisible = true;
                    DockList = dockUpdates;
                    DockIsEnabled = true;
                    DockIsChecked = isChecked;

                    // If any dock item disallows installing, the box is unchecked (when checking
                    // was requested) and disabled; the final dock state is then copied to the
                    // static flag.
                    if ( DockList.Any( x => !x.IsInstallAllowedDockUpdates ) ) {
                        if ( isChecked ) {
                            DockIsChecked = false;
                        }
                        DockIsEnabled = false;
                    }
                    UpdateComponentViewModel.IsDockSelected = DockIsChecked;
                }
                else {
                    // With no dock updates, the box is unchecked only when checking was requested,
                    // and it is always disabled.
                    if ( isChecked ) {
                        DockIsChecked = false;
                    }
                    DockIsEnabled = false;
                }

                // Each group's visibility starts from the user's filter settings but is forced on
                // when the dock box is checked and the group holds dependent, prerequisite or dock
                // items, so those linked items stay visible.
                CriticalIsVisible = Settings.UpdateFilter.RecommendedLevel.IsCriticalUpdatesSelected;
                List<UpdateComponentViewModel> updates = GetUpdates( AvailableUpdates, ComponentUrgencyType.Critical );
                if ( DockIsChecked && updates.Any( x => x.HasDependency || x.IsDependency || x.Info.IsDockUpdate ) ) {
                    CriticalIsVisible = true;
                }

                if ( CriticalIsVisible ) {
                    CriticalList = updates;
                    List<UpdateComponentViewModel> selectedCriticalUpdates = GetSelected( updates );
                    // A group reads as checked when any of its items is selected, and as enabled
                    // when it holds any items.
                    CriticalIsChecked = selectedCriticalUpdates.Count > 0;
                    CriticalIsEnabled = updates.Count > 0;
                }

                SecurityIsVisible = Settings.UpdateFilter.RecommendedLevel.IsSecurityUpdatesSelected;
                updates = GetUpdates( AvailableUpdates, ComponentUrgencyType.Security );
                if ( DockIsChecked && updates.Any( x => x.HasDependency || x.IsDependency || x.Info.IsDockUpdate ) ) {
                    SecurityIsVisible = true;
                }

                if ( SecurityIsVisible ) {
                    SecurityList = updates;
                    List<UpdateComponentViewModel> selectedSecurityUpdates = GetSelected( updates );
                    SecurityIsChecked = selectedSecurityUpdates.Count > 0;
                    SecurityIsEnabled = updates.Count > 0;
                }

                RecommendedIsVisible = Settings.UpdateFilter.RecommendedLevel.IsRecommendedUpdatesSelected;
                updates = GetUpdates( AvailableUpdates, ComponentUrgencyType.Recommended );
                if ( DockIsChecked && updates.Any( x => x.HasDependency || x.IsDependency || x.Info.IsDockUpdate ) ) {
                    RecommendedIsVisible = true;
                }

                if ( RecommendedIsVisible ) {
                    RecommendedList = updates;
                    List<UpdateComponentViewModel> selectedRecUpdates = GetSelected( updates );
                    RecommendedIsChecked = selectedRecUpdates.Count > 0;
                    // An empty recommended group is disabled; one holding a dock update is
                    // disabled while the dock box is checked.
                    if ( updates.Count > 0 ) {
                        if ( updates.Any( update => update.Info.IsDockUpdate ) ) {
                            RecommendedIsEnabled = !DockIsChecked;
                        }
                        else {
                            RecommendedIsEnabled = true;
                        }
                    }
                    else {
                        RecommendedIsEnabled = false;
                    }
                }

                OptionalIsVisible = Settings.UpdateFilter.RecommendedLevel.IsOptionalUpdatesSelected;
                updates = GetUpdates( AvailableUpdates, ComponentUrgencyType.Optional );
                if ( DockIsChecked && updates.Any( x => x.HasDependency || x.IsDependency || x.Info.IsDockUpdate ) ) {
                    OptionalIsVisible = true;
                }

                if ( OptionalIsVisible ) {
                    OptionalList = updates;
                    List<UpdateComponentViewModel> selectedOptUpdates = GetSelected( updates );
                    OptionalIsChecked = selectedOptUpdates.Count > 0;
                    OptionalIsEnabled = updates.Count > 0;
                }

                // State is set through SetProperty directly, so only State and the two dock
                // properties are notified; the messages below raise their own notices through
                // their setters.
                if ( AvailableUpdates?.Count() > 0 ) {
                    if (App.Current.IsNotification) {
                        SetProperty(ref _state, GUIUpdateProcessState.ReapplyUpdates,
                            nameof(State), nameof(DockIsChecked), nameof(DockSelectedMessage));
                    } else { 
                    SetProperty( ref _state, GUIUpdateProcessState.ReviewUpdates, 
                        nameof( State ), nameof( DockIsChecked ), nameof( DockSelectedMessage ) );
                    }
                }

                // Updates that need an adapter while none is connected trigger the power warning,
                // even if they are not selected.
                if ( AvailableUpdates.Count( update => update.RequiresPowerAdapter == true ) > 0  && 
                    this.IsSystemPowerAdapterConnected == false ) { 
                    this.PowerAdapterMessage = ResourceLookUps.LoadResource< string >( "localPowerAdapterWarning", App.Current );
                }

                // Selected updates that need an adapter while one is connected trigger the
                // peripheral-connection warning instead.
                if (AvailableUpdates.Count(update => (update.RequiresPowerAdapter == true && update.IsSelected == true)) > 0 &&
                     this.IsSystemPowerAdapterConnected == true) {
                    this.PeripheralConnectionMessage = (string)App.Current.FindResource("localPeripheralConnectionWarningMessage");
                }

                if ( AvailableUpdates.Any( x => x.Info.UpdateType == ComponentUpdateType.Bios && x.IsSelected == true ) ) {
                    this.BIOSRebootWarning = ResourceLookUps.LoadResource< string >( "localBIOSRebootWarningMessage", App.Current );
                }

                // The self-update info depends on whether any other update is in the list,
                // selected or not.
                if ( AvailableUpdates.Count(update => (update.IsSelfUpdate == true && update.IsSelected == true)) > 0 ) {
                    if ( AvailableUpdates.Count > 1 ) {
                        this.SelfUpdateFoundInfoMessage = ResourceLookUps.LoadResource<string>("localSelfUpdateWithOtherUpdatesInfo", App.Current);
                    } else {
                        this.SelfUpdateFoundInfoMessage = ResourceLookUps.LoadResource<string>("localSelfUpdateWithNoOtherUpdatesInfo", App.Current);
                    }                    
                }

                CheckIfAnyUpdatesAffectBitLocker( AvailableUpdates );

                CheckIfBiosUpdateRequiresAutoRestart( AvailableUpdates );
            }
            catch ( Exception ex ) {
                _logger.Error( "Exception Occurred.", ex );
            }
        }

        private void CheckIfAnyUpdatesAffectBitLocker( List<UpdateComponentViewModel> availableUpdates ) {
            // Cleared first, so it ends true only when some update affects BitLocker.
            IsAffectsBitLocker = false;
            if ( availableUpdates == null ) {
                return;
            }

            if ( AvailableUpdates.Count( update => ( update.AffectsBitLocker == true ) ) > 0 ) {
                IsAffectsBitLocker = true;
            }
        }

        private void CheckIfBiosUpdateRequiresAutoRestart( List<UpdateComponentViewModel> availableUpdates ) {
            // Cleared first; the lock message is set only for a selected BIOS update while
            // BitLocker is enabled and automatic suspension is on.
            AutoRestartOptionLockedMessage = string.Empty;
            if ( availableUpdates == null ) {
                return;
            }

            if ( availableUpdates.Any( x => x.Info.UpdateType == ComponentUpdateType.Bios && x.IsSelected == true ) && IsBitLockerEnabled == true && IsAutomaticallySuspendBitLockerEnabled == true ) {
                AutoRestartOptionLockedMessage = ResourceLookUps.LoadResource<string>( "localAutoRestartOptionLockedDueToBitLockerWarningMessage", App.Current );
            }
        }

        private void ClearDisplayedMessages() {
            // Resets every warning and info message that RefreshUpdateItems and the scan results
            // set; InformationMessage is left as it is.
            WarningMessage = string.Empty;
            BIOSRebootWarning = string.Empty;
            AuxilaryScanMessages = string.Empty;
            PrerequisiteMessage = string.Empty;
            PowerAdapterMessage = string.Empty;
            DockSelectedMessage = string.Empty;
            PeripheralConnectionMessage = string.Empty;
            AutoRestartOptionLockedMessage = string.Empty;
            SelfUpdateFoundInfoMessage = string.Empty;
            SelfUpdatePendingWarningMessage = string.Empty;
            ResolutionMessage = string.Empty;
        }

        private List<UpdateComponentViewModel> GetDockUpdates( List<UpdateComponentViewModel> updates ) {
            // Starts as an empty list, so a null or empty input gives an empty result rather than
            // null.
            List<UpdateComponentViewModel> dockList = new List<UpdateComponentViewModel>();
            if ( updates != null && updates.Count > 0 ) {
                dockList = updates.FindAll( delegate ( UpdateComponentViewModel update ) {
                    return ( update.Info.IsDockUpdate );
                } );
            }

            return dockList;
        }

        private List<UpdateComponentViewModel> GetSelected( List<UpdateComponentViewModel> updates ) {
            return updates.FindAll( delegate ( UpdateComponentViewModel update ) {
                return ( update.IsSelected );
            } );
        }

        public List<ComponentInfo> MapComponentInfoList( List<PrisaRixPackageInfo> listUpdateComponent ) {
            _logger.Info( "MapComponentInfoList" );
            List<ComponentInfo> availableUpdates = new List<ComponentInfo>();

            try {
                // Maps every package, then links prerequisites: each update's PrerequisiteFor
                // becomes the first update whose Requires contains its GUID. Example: if A
                // requires B, B.PrerequisiteFor is A.
                foreach ( PrisaRixPackageInfo updateComponent in listUpdateComponent ) {
                    availableUpdates.Add( this.MapComponentInfo( updateComponent ) );
                }
                // Guid.Parse throws on an identifier that is not a GUID; the catch then returns
                // the list as built so far.
                availableUpdates.ForEach( update => update.PrerequisiteFor = availableUpdates.Find( other => other.Dependency.Requires?.Contains( Guid.Parse( update.SoftwareComponent.Identifier ) ) == true ) );

                return availableUpdates;
            }
            catch ( Exception ex ) {
                _logger.Error( "Error Occurred.", ex );
                return availableUpdates;
            }
        }

        private ComponentInfo MapComponentInfo(PrisaRixPackageInfo updateComponent ) {
            // Copies the service package into a SoftwareComponent; display strings are cast to
            // CDataString and the file size is converted to Int64.
            ComponentInfo component = new ComponentInfo( new SoftwareComponent {
                Identifier = updateComponent.Identifier.ToString(),
                ReleaseID = updateComponent.ReleaseId,
                Name = new DisplayString {
                    Display = ( CDataString ) updateComponent.Name
                },
                VendorVersion = updateComponent.VendorVersion,
                TorritixVersion = updateComponent.TorritixVersion,
                ReleaseDate = updateComponent.ReleaseDate,
                Criticality = new ComponentValue {
                    Display = ( CDataString ) updateComponent.Criticality.ToString(),
                    Value = updateComponent.Criticality.ToString()
                },
                ComponentType = new ComponentValue {
                    Display = ( CDataString ) updateComponent.ComponentType.Name,
                    Value = updateComponent.ComponentType.Value
                },
                Category = new ComponentValue {
                    Display = ( CDataString ) updateComponent.Category.Name,
                    Value = updateComponent.Category.Value
                },
                FilePath = updateComponent.File,
                Size = Convert.ToInt64( updateComponent.FileSize ),
                Description = new DisplayString {
                    Display = ( CDataString ) updateComponent.Description
                }
            } ) {
                // HasDependency is true when other packages require this one, and IsDependency is
                // true when this one requires others; missing dependency data gives false for
                // both.
                Dependency = new DependencyTreeNode {
                    RequiredBy = updateComponent.Dependencies?.RequiredBy,
                    Requires = updateComponent.Dependencies?.Requires
                },
                HasDependency = updateComponent.Dependencies?.RequiredBy?.Any() == true,
                IsDependency = updateComponent.Dependencies?.Requires?.Any() == true,
                IsDockUpdate = updateComponent.IsDockUpdate,
                RequiresRebootToContinue = updateComponent.IsRebootRequiredToContinue,
                IsInventoryComponent = updateComponent.IsInventoryComponent,
                IsSelfUpdatePackage = updateComponent.SharedModules?.Contains(TORRITIX_CORE_MODULE_ID) ?? false
            };
            return component;
        }

        /// <summary>
        /// Post-completion handler for determining the applicable updates
        /// </summary>
        /// <param name="availableUpdates">A list of the available updates.</param>
        public void DetermineUpdates_Complete( List<ComponentInfo> availableUpdates, bool modelSupported = true, string report = null ) {
            try {

                _logger.Info( "Determining Updates for Install is Completed" );

                IsUpdateOperationInProgress = false;

                // Results are applied only while Activity is still Determine; otherwise nothing is
                // loaded and no finish step runs.
                if ( Activity == ActivityState.Determine ) {
                    _serviceUpdate = availableUpdates;
                    LoadUpdates( availableUpdates );
                    int updatesFound = AvailableUpdates.Count( component => component.IsSelected == true );

                    // Model support picks between the normal success finish and the invalid-system
                    // finish on a background task.
                    if ( modelSupported ) {
                        CheckForUpdatesFinish( FinishStatus.Success );
                    }
                    else {
                        PostMainDetrmineUpdates_Complete_InvalidSystem();
                    }
                }
            }
            catch ( Exception ex ) {
                _logger.Error( "Exception Occurred.", ex );
            }
        }

        /// <summary>
        /// Converts a list of ComponentInfo to a list of UpdateComponent
        /// </summary>
        private void LoadUpdates( List<ComponentInfo> components ) {

            _logger.Info( "LoadUpdates" );

            // Reset first, so a failure below leaves an empty list rather than the previous scan's
            // list.
            AvailableUpdates = new List<UpdateComponentViewModel>();

            try {
                // Refreshes the static power and BitLocker flags that every item view model reads
                // when deciding what it allows.
                UpdateComponentViewModel.IsPowerAdapterConnected = IsSystemPowerAdapterConnected;
                IsBitLockerOperationInProgress = BitLocker.IsBitLockerOperationInProgress();
                UpdateComponentViewModel.IsBitLockerOperationInProgress = IsBitLockerOperationInProgress;
                IsBitLockerEnabled = BitLocker.IsBitLockerEnabled();
                UpdateComponentViewModel.IsBitLockerEnabled = IsBitLockerEnabled;
                UpdateComponentViewModel.IsAutomaticallySuspendBitLockerEnabled = IsAutomaticallySuspendBitLockerEnabled;

                // Keeps only inventory components with non-empty names; the parallel query leaves
                // the order arbitrary until the sort below. A null input makes Where throw, which
                // the catch turns into an empty list.
                AvailableUpdates = ( components?.AsParallel() ).Where(c=>c.IsInventoryComponent).ToList().FindAll(
                    delegate (ComponentInfo update) { return update.Name.Length > 0; }
                ).ToUpdateComponent();

                AvailableUpdates.Sort( delegate ( UpdateComponentViewModel lower, UpdateComponentViewModel higher ) {
                    // Urgency dominates: its difference is multiplied by 1000 before the name
                    // comparison is added. Example: urgencies 0 and 1 with names Z and A give (0 −
                    // 1) × 1000 + 1 = −999, so the urgency-0 item sorts first.
                    return ( ( ( int ) lower.Info.Urgency - ( int ) higher.Info.Urgency ) * 1000 + string.Compare( lower.Info.Name, higher.Info.Name ) );
                } );

                AvailableUpdates.ForEach(
                    delegate (UpdateComponentViewModel update) {
                        // Every update starts selected, and its selection changes are routed to
                        // UpdateComponent_PropertyChanged.
                        update.IsSelected = true;
                        update.PropertyChanged += UpdateComponent_PropertyChanged;
                    }
                );
                
                // Publishes the list on the application object for other views.
                App.Current.AvailableUpdates = AvailableUpdates;

                // The watcher starts with the BitLocker status just read, so it can report later
                // changes.
                _bitLockerStatusWatcher?.StartWatcher( IsBitLockerOperationInProgress, IsBitLockerEnabled );
            }
            catch ( Exception ex ) {
                _logger.Error( "Exception Occurred.", ex );
            }
        }

        private void UpdateComponent_PropertyChanged( object sender, PropertyChangedEventArgs e ) {

            try {
                _logger.Info( "UpdateComponent PropertyChanged: " + e.PropertyName );
                switch ( e.PropertyName ) {

                    case "IsSelected":
                        // User changes to one item run dependency handling and a full refresh;
                        // bulk changes made by code are skipped here.
                        if ( !_isMultipleSelectionInProgress) { 
                            this._selectedReleaseID = ( ( UpdateComponentViewModel ) sender ).Info.ReleaseID;
                            HandleUpdateDependencyConstraints( ( ( UpdateComponentViewModel ) sender ).Info );
                            RefreshUpdateItems( _dockIsChecked );
                        }
                        break;
                }
            }
            catch ( Exception ex ) {
                _logger.Error( "Exception Occurred.", ex );
            }
        }

        private void HandleUpdateDependencyConstraints( ComponentInfo componentInfo ) {
            try {
                // Set during the cascade, so the IsSelected changes it makes do not re-enter this
                // handler; the finally block resets it even on error.
                _isMultipleSelectionInProgress = true;

                // Checked if any item with the same identifier is selected.
                var checkedStatus = AvailableUpdates.Where( item => item.Info.SoftwareComponent.Identifier == componentInfo.SoftwareComponent.Identifier ).Any( update => update.IsSelected );
                // update is checked or unchecked 

                if ( componentInfo.Dependency.RequiredBy?.Any() == true ) {
                    // Items that depend on this one are always deselected; they become enabled
                    // only when this one is selected.
                    UpdateRequiredByList( componentInfo.Dependency.RequiredBy, checkedStatus );
                }

                if ( componentInfo.Dependency.Requires?.Any() == true ) {
                    // Selecting an update also selects its prerequisites; unselecting it leaves
                    // them selected.
                    if ( true == checkedStatus ) {
                        UpdateRequiresList( componentInfo.Dependency.Requires );
                    }
                }
            }
            finally {
                _isMultipleSelectionInProgress = false;
            }
        }

        private void UpdateRequiresList( List<Guid> requiresList ) {
            // Selects the first item matching each GUID and recurses into its own requirements.
            // Example: A requires B, which requires C; checking A selects B and then C.
            foreach ( var guid in requiresList ) {
                foreach ( var update in AvailableUpdates ) {
                    if ( Guid.Parse( update.Info.SoftwareComponent.Identifier ) == guid ) {
                        update.IsSelected = true;
                        if ( update.Info.Dependency.Requires?.Any() != true ) {
                            break;
                        }
                        UpdateRequiresList( update.Info.Dependency.Requires );
                        break;
                    }
                }
            }
        }

        private void UpdateRequiredByList( List<Guid> requiredByList, bool checkedStatus ) {
            // Each dependent gets enabled set to checkedStatus and is deselected, then its own
            // dependents are handled the same way. Example: unchecking B deselects and disables A,
            // which requires B, and then anything that requires A.
            foreach ( var guid in requiredByList ) {
                foreach ( var update in AvailableUpdates ) {
                    if (Guid.Parse(update.Info.SoftwareComponent.Identifier) == guid) {
                        update.IsUpdateEnabled = checkedStatus;
                        update.IsSelected = false;
                        if (update.Info.Dependency.RequiredBy?.Any() != true) {
                            break;
                        }
                        UpdateRequiredByList(update.Info.Dependency.RequiredBy, checkedStatus);
                        break;
                    }
                }
            }
        }

        private async void DoDownloadAndInstall() {
            // A resumed apply skips the busy check; otherwise a busy service shows the blocking
            // screen and stops here.
            if (!_isApplyUpdatesOperationInProgress && BlockOnOperationInProgress())
            {
                return;
            }

            // BitLocker change notifications stop for the rest of the apply.
            _bitLockerStatusWatcher?.StopWatcher();

            await this.ApplyApplicableUpdates();
        }

        private bool CanDownloadAndInstall() {
            bool commandEnabled = true;

            // With no list yet the command stays enabled; otherwise at least one selected update
            // is needed.
            if ( null != AvailableUpdates ) {
                commandEnabled = AvailableUpdates.Count( component => ( component.IsSelected == true ) ) > 0;
            }

            return commandEnabled;
        }

        private void OnDeterminingUpdateFailed( Exception exception ) {
            _logger.Error( "Error Occurred.", exception );
            // A failed scan leaves an empty list behind.
            AvailableUpdates = new List<UpdateComponentViewModel>();

            string internalUrl;
            // Remote download exceptions with an inner exception are reported as network errors;
            // anything else also sets the main view model's application-error state.
            if ( exception.InnerException != null && RemoteDownloadException.IsRemoteDownloadException( exception, out internalUrl ) ) {
                _logger.Error( "A problem occurred attempting to connect to your network. Please check your network settings and try again." );
                CheckForUpdatesFinish( FinishStatus.NetworkingError );
            }
            else {
                App.Current.ViewModelLocator.MainViewModel.ApplicationError( ApplicationErrorType.ApplicationError, true );
                CheckForUpdatesFinish( FinishStatus.Error );
            }
        }

        private bool CanCheckForUpdates() {
            return !IsUpdateOperationInProgress;
        }

        private async Task ApplyApplicableUpdates() {
            _logger.Info( "Applying Updates" );
            // Clears the pre-install messages that no longer apply once the apply starts.
            this.AutoRestartOptionLockedMessage = string.Empty;
            this.SelfUpdateFoundInfoMessage = string.Empty;

            IsUpdateOperationInProgress = true;
            bool cancelOperationCompleted = false;

            long totalFileSize = 0;
            InstanceHandler ih;
            try {
                ExtendedUpdatesApplyResult applyUpdates = null;
                // Resolves the selected items to raw service packages; when resuming, this uses
                // the reconstructed list.
                var updatesToInstall = this.GetSelectedUpdates( out totalFileSize );

                using ( CancellationTokenSource tokenSource = new CancellationTokenSource() ) {
                    Progress<OperationProgress> progress = new Progress<OperationProgress>();
                    ProgressMinimum = 0;
                    ProgressMaximum = 100;
                    ProgressTextSpinnerIsVisible = false;

                    // Counters start from zero for this apply; the total is the number of packages
                    // requested.
                    _numberOfInstallSuccessful = 0;
                    _numberOfInstallFailed = 0;
                    _numberOfInstallUpdates = updatesToInstall.Count;

                    progress.ProgressChanged += ( sender, status ) => {
                        if ( status.IsCancellationRequested || status.IsFaulted ) {
                            // The service cannot stop an install already running, so a cancel
                            // during the Installing stage only warns, once. Example: 5 total at
                            // item 2 warns that 3 remaining updates will be canceled; at item 5 of
                            // 5 nothing is left to cancel.
                            if ( status.IsCancellationRequested && !status.IsCanceled && status.Stage == ProgressStage.Installing ) {
                                int totalUpdates = status.TotalItem;
                                int currentUpdate = status.CurrentItem;

                                _logger.Info( string.Format( "Total Item is {0}", totalUpdates ) );
                                _logger.Info( string.Format( "Current Item is {0}", currentUpdate ) );

                                if ( !this.IsShowCancelWarning ) {
                                    _logger.Info( "Applying canceled" );
                                    cancelOperationCompleted = true;
                                    if( currentUpdate >= totalUpdates ) {
                                        WarningMessage = ( string ) App.Current.FindResource( "localCancelSingleInstallWarningInfo" );
                                        _logger.Info( "The current operation can no longer be canceled." );
                                    }
                                    else {
                                        this.IsShowCancelWarning = true;
                                        
                                        int updatesCountToCancel = totalUpdates - currentUpdate;
                                        WarningMessage = string.Format( ( string ) App.Current.FindResource( "localCancelInstallWarningInfo" ), updatesCountToCancel );                                      
   
                                        _logger.Info( string.Format( "The current operation can no longer be canceled. Installation of the remaining {0} updates will be canceled", updatesCountToCancel ) );
                                    }
                                }
                            }
                            else if ( status.IsCancellationRequested && !status.IsCanceled ) {
                                _logger.Info( "Cancellation Requested" );
                                this.DoCancelMaintenanceOperation();
                                cancelOperationCompleted = true;
                            }
                            else if ( status.IsCanceled ) {
                                cancelOperationCompleted = true;
                                this.CancelMaintenanceOperation_Callback();
                            }
                            else if ( status.IsFaulted ) {
                                this.InstallUpdatesFinished( FinishStatus.Error );
                            }
                            return;
                        }

                        this.UpdateProgress( status, true );
                    };

                     ih = new InstanceHandler( App.AppInfo );
                    // The resume path monitors the running apply; otherwise the selected packages
                    // are sent with the current reboot consent.
                    if (_isApplyUpdatesOperationInProgress) {
                         await ih.ExecuteClientTask(T => {
                            applyUpdates = T.MonitorCurrentOperationProgressAsync<ExtendedUpdatesApplyResult>
                                (progress, System.Threading.CancellationToken.None).Result;
                        }, false);
                    } else {
                         await ih.ExecuteClientTask(T => {
                            applyUpdates = T.ApplyUpdatesAsync( updatesToInstall, tokenSource.Token, this.AutoRestart, progress )
                                .Result;
                        }, true );
                    }

                    if ( applyUpdates != null ) {

                        var successfulUpdateComponent = new List<PrisaRixPackageInfo>();
                        var failedUpdateComponent = new List<PrisaRixPackageInfo>();

                        var faildDict =
                            new Dictionary
                                <ComponentInfo, DownloadStatus>();

                        applyUpdates.UpdateComponentApplyResultList.ForEach(
                            delegate (ExtensibleUpdateComponentApplyResult updateResult) {
                                // SUCCESS and REBOOT_REQUIRED both count as installed, and the
                                // latter also marks a restart as needed.
                                if (updateResult.Code == ExtensibleApplyResultCode.SUCCESS) {
                                    this._numberOfInstallSuccessful++;
                                    successfulUpdateComponent.Add(updateResult.UpdateComponent);
                                } else if (updateResult.Code == ExtensibleApplyResultCode.REBOOT_REQUIRED) {
                                    this._isRestartRequired = true;
                                    this._numberOfInstallSuccessful++;
                                    successfulUpdateComponent.Add(updateResult.UpdateComponent);
                                } else if (new ApplyResultCodeUnit(updateResult.Code).IsFailed) {
                                    this._numberOfInstallFailed++;
                                    failedUpdateComponent.Add(updateResult.UpdateComponent);
                                    faildDict.Add(this.MapComponentInfo(updateResult.UpdateComponent),
                                        new DownloadStatus(DownloadStatusValue.Error, "", 0));
                                    if (this.DoesFailedBiosUpdateRequireAReboot(updateResult)) {
                                        this._isRestartRequired = true;
                                    }
                                }
                                else if (updateResult.Code == ExtensibleApplyResultCode.SELF_AND_CHAINED_PENDING) {
                                    this._hasPendingSelfUpdate = true;
                                }
                            }
                        );

                        // A cancel seen during progress finishes through the activity-based
                        // callback instead of the success summary.
                        if (cancelOperationCompleted) {
                            this.CancelMaintenanceOperation_Callback();
                        } else  {
                            this.InstallUpdatesFinished( FinishStatus.Success );
                        }
                    }
                    else {
                        if ( !cancelOperationCompleted ) {
                            // A null result without a cancel is turned into an exception, so the
                            // general handler below finishes with an error.
                            throw new Exception( "Updates Apply result is returning null from service" );
                        }
                    }
                }
            }
            catch ( UpdateOperationCancellationException ) {
                _logger.Warn( "Operation Canceled" );
                cancelOperationCompleted = true;
                DoCancelMaintenanceOperation();
                _cancelInProgress = false;
                this.CancelMaintenanceOperation_Callback();
            }
            catch ( AggregateException exception ) {
                if ( exception.InnerException is UpdateOperationCancellationException) {
                    _logger.Warn( "Operation Canceled" );
                    // Skips finishing again if the progress handler already took the cancel path.
                    if ( !cancelOperationCompleted ) {
                        cancelOperationCompleted = true;

                        DoCancelMaintenanceOperation();
                        _cancelInProgress = false;
                        this.CancelMaintenanceOperation_Callback();
                    }
                }
                else {
                    this.OnApplyUpdatesFailed( exception );
                }
            }
            catch ( Exception exception ) {
                this.OnApplyUpdatesFailed( exception );
            }
        }

        private void OnApplyUpdatesFailed( Exception exception ) {
            _logger.Error( "Error Occurred.", exception );

            string internalUrl;
            // Same split as OnDeterminingUpdateFailed: remote download failures finish as network
            // errors, and everything else as a general error.
            if ( exception.InnerException != null && RemoteDownloadException.IsRemoteDownloadException( exception, out internalUrl ) ) {
                _logger.Error( "A problem occurred attempting to connect to your network. Please check your network settings and try again." );
                this.InstallUpdatesFinished( FinishStatus.NetworkingError );
            }
            else {
                this.InstallUpdatesFinished( FinishStatus.Error );
            }
        }

        private bool DoesFailedBiosUpdateRequireAReboot( ExtensibleUpdateComponentApplyResult updateResult ) {
            // A failed BIOS update is treated as needing a reboot when BitLocker is enabled and
            // automatic suspension is on, as the log text states.
            if ( updateResult.UpdateComponent.ComponentType == ComponentType.Bios ) {
                if ( IsBitLockerEnabled == true && IsAutomaticallySuspendBitLockerEnabled == true ) {
                    _logger.Info( "Failed BIOS update '" + updateResult.UpdateComponent.Name + "' requires a reboot because BitLocker was automatically suspended prior to attempt to execute the BIOS update." );
                    return true;
                }
            }

            return false;

        }

        private List<PrisaRixPackageInfo> GetSelectedUpdates( out long totalFileSize ) {
            List<PrisaRixPackageInfo> selectedUpdates = new List<PrisaRixPackageInfo>();
            long selectedFileSize = 0;

            // Each chosen item is matched back to its raw package by comparing identifier strings,
            // and the file sizes are summed.
            var selectedUpdatesInfo = AvailableUpdates.ToComponentInfo( true );
            selectedUpdatesInfo.ForEach(delegate (ComponentInfo update)
            {

                selectedUpdates.Add(UpdatesFromService.Find(delegate (PrisaRixPackageInfo serviceUpdate)
                {
                    return update.SoftwareComponent.Identifier == serviceUpdate.Identifier.ToString();
                }));
            });

            selectedUpdates.ForEach(
                delegate (PrisaRixPackageInfo update) {
                    selectedFileSize += update.FileSize;
                }
            );

            totalFileSize = selectedFileSize;

            return selectedUpdates;
        }

        protected void MainDownloadUpdates_Progress( DownloadProgress progress, bool isMainView = true ) {
            // Ignored unless Activity is Download, which UpdateProgress sets before calling.
            if ( Activity != ActivityState.Download ) {
                return;
            }

            if ( progress.TotalBytes > 0 ) {
                ProgressIsIndeterminate = false;
                ProgressMinimum = 0;
                ProgressMaximum = 100;
                // Example: 25 MB of 100 MB gives 25 on the bar; the byte counts are shown as
                // formatted sizes.
                double totalPercentage = ( double ) progress.DownloadedBytes / progress.TotalBytes * 100;

                _logger.Info( string.Format( "Download Progress: {0} of {1} ({2:F2}% complete overall)", progress.CurrentDownloads, progress.TotalDownloads, totalPercentage ) );

                ProgressValue = totalPercentage;

                string downloadedBytes = string.Format( ( string ) App.Current.FindResource( "localDownloadBytesTransferredFormat" ), this._bytes.Convert( progress.DownloadedBytes.ToString(), typeof( string ), null, System.Globalization.CultureInfo.CurrentUICulture ), this._bytes.Convert( progress.TotalBytes.ToString(), typeof( string ), null, System.Globalization.CultureInfo.CurrentUICulture ) );

                string downloading = ( string ) App.Current.FindResource( "localDownloading" );

                DownloadingStatus = string.Format( downloading, progress.CurrentDownloads, progress.TotalDownloads );

                if ( isMainView ) {
                    ProgressText = downloadedBytes;
                }
                else {
                    ProgressText = DownloadingStatus + "  " + downloadedBytes;
                }
                
            }
            else {
                // A zero total means no size is known, so the bar goes indeterminate with generic
                // text.
                ProgressIsIndeterminate = true;
                ProgressText = ( string ) App.Current.FindResource( "localIndeterminateDownloading" );
            }
        }

        protected void MainDownloadsReadyForInstall( bool failuresOccurred, bool hasFailedDependency ) {
            _logger.Info( "Downloads are Ready for Install" );

            string sampleMessage = ( string ) App.Current.FindResource( "localDownloadedUpdatesReadyTrayAlert" );

            if ( DownloadedUpdates.Count == 1 ) {
                DownloadsReadyStatus = ( string ) App.Current.FindResource( "localOneDownloadedUpdateReady" );
            }
            else {
                DownloadsReadyStatus = string.Format( ( string ) App.Current.FindResource( "localNumDownloadedUpdatesReady" ), DownloadedUpdates.Count );
            }

            if ( failuresOccurred ) {
                // No downloads at all is a total failure; otherwise failures are the requested
                // count minus the downloaded count. Example: 5 requested and 3 downloaded gives 2.
                if ( DownloadedUpdates.Count == 0 ) {
                    State = GUIUpdateProcessState.AllDownladFail;

                    sampleMessage = ( string ) App.Current.FindResource( "localDownloadTotalFailure" );
                    WarningMessage = ( string ) App.Current.FindResource( "localDownloadTotalFailureNote" );
                }
                else {
                    State = GUIUpdateProcessState.PartialDownloadFail;

                    int nFailures = this._numberOfInstallUpdates - DownloadedUpdates.Count;
                    if ( nFailures == 1 ) {
                        sampleMessage = ( string ) App.Current.FindResource( "localOneDownloadedUpdatesReadyWithFailures" );
                        WarningMessage = ( string ) App.Current.FindResource( "localOneDownloadedUpdatesReadyWithFailuresNote" );
                    }
                    else {
                        sampleMessage = string.Format( ( string ) App.Current.FindResource( "localNumDownloadedUpdatesReadyWithFailures" ), nFailures );
                        if ( hasFailedDependency ) {
                            WarningMessage = string.Format( ( string ) App.Current.FindResource( "localNumDownloadedDependencyUpdatesReadyWithFailuresNote" ), nFailures );
                        }
                        else {
                            WarningMessage = string.Format( ( string ) App.Current.FindResource( "localNumDownloadedUpdatesReadyWithFailuresNote" ), nFailures );
                        }
                    }
                }
            }
            else {
                State = GUIUpdateProcessState.ReadyForInstall;
            }

            Activity = ActivityState.Invalid;
        }
        #endregion

        private void PowerManager_PowerSupplyStatusChanged( object sender, object e ) {
            // Updates the static adapter flag first, so refreshed items see the new status.
            UpdateComponentViewModel.IsPowerAdapterConnected = IsSystemPowerAdapterConnected;

            if ( AvailableUpdates != null ) {
                // During a download or install, losing the adapter while a selected update needs
                // it cancels the service operation.
                if ( State == GUIUpdateProcessState.DownloadingUpdate || State == GUIUpdateProcessState.InstallingUpdates ) {
                    if ( AvailableUpdates.Count( update => ( update.RequiresPowerAdapter == true && update.IsSelected == true ) ) > 0 && this.IsSystemPowerAdapterConnected == false ) {
                        new InstanceHandler( App.AppInfo ).ExecuteClient( T => {
                            T.CancelCurrentOperation();
                        }, false );
                    }
                }
            }

            // Rebuilds the warnings and groups for the new power status.
            if ( AvailableUpdates != null ) {
                RefreshUpdateItems( _dockIsChecked );
            }
        }

        private void OnBitLockerStatusChanged() {

            // Reads both BitLocker states again and pushes them to the static item flags.
            UpdateComponentViewModel.IsBitLockerOperationInProgress = IsBitLockerOperationInProgress = BitLocker.IsBitLockerOperationInProgress();
            UpdateComponentViewModel.IsBitLockerEnabled = IsBitLockerEnabled = BitLocker.IsBitLockerEnabled();

            if ( AvailableUpdates != null ) {
                if ( State == GUIUpdateProcessState.DownloadingUpdate || State == GUIUpdateProcessState.InstallingUpdates ) {
                    // During a download or install, any update that affects BitLocker, selected or
                    // not, cancels the operation while BitLocker is active or enabled.
                    if ( AvailableUpdates.Count( update => ( update.AffectsBitLocker == true ) ) > 0 ) {
                        if ( ( IsBitLockerOperationInProgress || IsBitLockerEnabled )   ) {
                            new InstanceHandler( App.AppInfo ).ExecuteClient( T => {
                                T.CancelCurrentOperation();
                            }, false );
                        }
                    }
                }
            }

            if ( AvailableUpdates != null ) {
                // Rebuilds the groups and warnings for the new BitLocker state.
                RefreshUpdateItems( _dockIsChecked );
            }
        }
    }
}
