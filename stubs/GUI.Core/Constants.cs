// Stand-in for the GUI.Core constants: the enums the client's views and view models switch on.
namespace Torritix.GUI.Core.Constants
{
    /// <summary>
    /// Kind of computer, as the sidebar pictures it.
    /// </summary>
    public enum SystemType
    {
        Notebook,
        Laptop,
        Tablet,
        Tower,
        AllInOne,
        AllOne = AllInOne,
        Desktop
    }

    /// <summary>
    /// Chassis types of Win32_SystemEnclosure.ChassisTypes.
    /// </summary>
    public enum SystemChassisType
    {
        DESKTOP = 3,
        LOW_PROFILE_DESKTOP = 4,
        MINI_TOWER = 6,
        TOWER = 7,
        PORTABLE = 8,
        LAPTOP = 9,
        ALL_IN_ONE = 13,
        SPACE_SAVING = 15
    }

    /// <summary>
    /// Severity of an application error.
    /// </summary>
    public enum ApplicationErrorType
    {
        None,
        Actionable,
        ApplicationError,
        Fatal
    }

    /// <summary>
    /// What the user is doing in the update view.
    /// </summary>
    public enum ActivityState
    {
        Invalid,
        NONE,
        Initializing,
        Scanning,
        Determine,
        Download,
        Install,
        DownloadFailed,
        InstallFailed
    }

    /// <summary>
    /// Steps of the update process shown by the update view.
    /// </summary>
    public enum GUIUpdateProcessState
    {
        Default,
        MainScreen,
        StartScanning,
        InitializingUpdate,
        ScanningSystem,
        DetermineNecessaryUpdates,
        MainErrorNotice,
        ReviewUpdates,
        ReapplyUpdates,
        USER_NOTIFICATION,
        DownloadingUpdate,
        AllDownladFail,
        PartialDownloadFail,
        ReadyForInstall,
        InstallingUpdates,
        DisplayErrorWarning,
        UpdatesApplied,
        UpdatesAppliedNoRestart,
        UpdatesAppliedWithNoRestart,
        UPDATE_REPORT,
        Restart_Pending,
        RestartGUI,
        SYSTEM_RESTART,
        GetBusyUpdate,
        WorkCompleted
    }

    /// <summary>
    /// The window content shown for each update process step, in the order of the process;
    /// the window names are aliases of the steps that show them.
    /// </summary>
    public enum GUIVisualState
    {
        Default,
        MainScreen,
        StartScanning,
        InitializingUpdate,
        ScanningSystem,
        DetermineNecessaryUpdates,
        MainErrorNotice,
        ReviewUpdates,
        ReapplyUpdates,
        USER_NOTIFICATION,
        DownloadingUpdate,
        AllDownladFail,
        PartialDownloadFail,
        ReadyForInstall,
        InstallingUpdates,
        DisplayErrorWarning,
        UpdatesApplied,
        UpdatesAppliedNoRestart,
        UpdatesAppliedWithNoRestart,
        UPDATE_REPORT,
        Restart_Pending,
        RestartGUI,
        SYSTEM_RESTART,
        GetBusyUpdate,
        WorkCompleted,
        SplashWindow = Default,
        HomeWindow = MainScreen,
        UpdatesAvailable = ReviewUpdates,
        UpdatesAppliedWindow = UpdatesAppliedWithNoRestart,
        UpdateReport = UPDATE_REPORT,
        RestartGuiWindow = RestartGUI,
        RebootMessage = SYSTEM_RESTART
    }

    /// <summary>
    /// Kind of update; BIOS updates need the power adapter and touch BitLocker.
    /// </summary>
    public enum ComponentUpdateType
    {
        Unknown,
        Application,
        Driver,
        Firmware,
        BIOS,
        Bios = BIOS,
        PowerAdapterRequirePreUpdate = BIOS,
        PowerAdapterRequirePreUpdateWithPostReboot,
        PatchOrUpgrade,
        Utility
    }

    /// <summary>
    /// Urgency of an update, in the order the lists show them; the manifest's names are aliases.
    /// </summary>
    public enum ComponentUrgencyType
    {
        Critical,
        Urgent = Critical,
        Security,
        Required = Security,
        Recommended,
        Optional,
        Unknown = Optional
    }

    /// <summary>
    /// Kind of internal update of the client.
    /// </summary>
    public enum InternalUpdateTypes
    {
    }

    /// <summary>
    /// How an update operation finished.
    /// </summary>
    public enum FinishStatus
    {
        Success,
        Error,
        NetworkingError,
        Canceled,
        InvalidSystem
    }
}
