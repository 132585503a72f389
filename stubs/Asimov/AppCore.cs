// Stand-in for the maker's App.Core library: client settings and access to the update service.
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Torritix.Asimov.Configuration;
using Torritix.Asimov.Logger;
using Torritix.Asimov.ServiceShell.Core;
using Torritix.Asimov.Update;

namespace Torritix.App.Core
{
    /// <summary>
    /// Exit codes of the client.
    /// </summary>
    public enum ReturnCodes
    {
        Success = 0,
        FatalError = 1
    }
}

namespace Torritix.App.Core.Configuration
{
    /// <summary>
    /// Settings of the client.
    /// </summary>
    public static class DUCfg
    {
        /// <summary>Sort direction of the system details list.</summary>
        public static ListSortDirection SystemDetailsSortDirection
        {
            get { return ConfigManager.Read(typeof(DUCfg), nameof(SystemDetailsSortDirection), ListSortDirection.Ascending); }
            set { ConfigManager.Write(typeof(DUCfg), nameof(SystemDetailsSortDirection), value); }
        }

        /// <summary>Sort column of the system details list.</summary>
        public static string SystemDetailsSortColumn
        {
            get { return ConfigManager.Read(typeof(DUCfg), nameof(SystemDetailsSortColumn), "ComponentType"); }
            set { ConfigManager.Write(typeof(DUCfg), nameof(SystemDetailsSortColumn), value); }
        }

        /// <summary>State of the main window at start, as a System.Windows.WindowState value (0 normal, 1 minimized).</summary>
        public static int DefaultWindowState
        {
            get { return ConfigManager.Read(typeof(DUCfg), nameof(DefaultWindowState), 0); }
        }
    }

    /// <summary>
    /// Settings shared by the clients.
    /// </summary>
    public static class CommonCfg
    {
        /// <summary>Support page of an update: {0} release id, {1} language, {2} region.</summary>
        public static string TorritixSupportInfoUrl
        {
            get { return ConfigManager.Read(typeof(CommonCfg), nameof(TorritixSupportInfoUrl), "https://www.torritix.com/support/{1}-{2}/drivers/details?driverid={0}"); }
        }
    }
}

namespace Torritix.App.Core.Utilities
{
    /// <summary>
    /// Helpers for scan results.
    /// </summary>
    public static class ScanUtil
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(ScanUtil));

        /// <summary>
        /// Logs how a scan ended and how many packages it found.
        /// </summary>
        public static void LogExtendedScanResults(ExtendedApplicableUpdatesData data, object details)
        {
            if (data == null)
            {
                _logger.Info("Scan returned no result.");
                return;
            }
            _logger.Info("Scan result: " + data.GetReturnCode() + ", " + (data.PdkUpdates?.Count ?? 0) + " packages.");
        }
    }
}

namespace Torritix.App.Core.ServiceAccessor
{
    using Torritix.Asimov.UpdateClient;

    /// <summary>
    /// Runs actions on a client of the update service.
    /// </summary>
    public class InstanceHandler
    {
        private readonly AppInfo _appInfo;

        /// <summary>Creates the handler for the application.</summary>
        public InstanceHandler(AppInfo appInfo)
        {
            _appInfo = appInfo;
        }

        /// <summary>Runs the action on a new client, then disposes the client.</summary>
        public void ExecuteClient(Action<UpdateClient> action, bool startsOperation)
        {
            using (UpdateClient client = new UpdateClient(_appInfo))
            {
                action(client);
            }
        }

        /// <summary>Runs the action on a new client off the calling thread.</summary>
        public Task ExecuteClientTask(Action<UpdateClient> action, bool startsOperation)
        {
            return Task.Run(() => ExecuteClient(action, startsOperation));
        }
    }

    /// <summary>
    /// How a failed command is retried.
    /// </summary>
    public enum RetryType
    {
        FixedRetry
    }

    /// <summary>
    /// Runs commands on a service of the interface T, retrying on failure.
    /// </summary>
    public class ServiceHandler<T>
    {
        private const int FixedRetries = 3;
        private readonly ServiceFactory _factory;

        /// <summary>Creates the handler over the factory.</summary>
        public ServiceHandler(ServiceFactory factory)
        {
            _factory = factory;
        }

        /// <summary>Runs the command, retrying as the retry type says.</summary>
        public void ExecuteCommand(Action<T> action, RetryType retry)
        {
            ExecuteCommand(action, FixedRetries);
        }

        /// <summary>Runs the command, retrying up to the given number of times; the last failure is thrown.</summary>
        public void ExecuteCommand(Action<T> action, int retries)
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    T service;
                    using (_factory.Create(out service))
                    {
                        action(service);
                    }
                    return;
                }
                catch (Exception) when (attempt < retries)
                {
                }
            }
        }
    }

    /// <summary>
    /// Hands out the state monitor of the update service.
    /// </summary>
    public static class StateMonitorFactory
    {
        private static readonly ServiceStateMonitor _instance = new ServiceStateMonitor();

        /// <summary>Returns the monitor.</summary>
        public static ServiceStateMonitor GetInstance()
        {
            return _instance;
        }
    }

    /// <summary>
    /// Tells what the update service is doing.
    /// </summary>
    public class ServiceStateMonitor
    {
        /// <summary>States of the service.</summary>
        public enum ServiceStates
        {
            Available,
            Initializing,
            Busy,
            RebootRequired
        }

        private static UpdateService.Operation Operation
        {
            get { return UpdateService.Current; }
        }

        /// <summary>The service's state now.</summary>
        public ServiceStates CurrentServiceState
        {
            get
            {
                if (Operation != null)
                {
                    return ServiceStates.Busy;
                }
                return UpdateService.IsRebootPending() ? ServiceStates.RebootRequired : ServiceStates.Available;
            }
        }

        /// <summary>Whether an operation runs.</summary>
        public bool IsBusy
        {
            get { return IsBusyState(CurrentServiceState); }
        }

        /// <summary>Whether the service can start an operation.</summary>
        public bool IsAvailable
        {
            get { return CurrentServiceState == ServiceStates.Available; }
        }

        /// <summary>Whether the running operation was asked to stop.</summary>
        public bool ProgressCancelRequested
        {
            get { return Operation?.Cancellation.IsCancellationRequested ?? false; }
        }

        /// <summary>Whether the running operation was started by a schedule; this service has none.</summary>
        public bool ScheduledAction
        {
            get { return false; }
        }

        /// <summary>Describes the running operation.</summary>
        public string BusyStateInfo
        {
            get { return Operation == null ? "The update service is available." : "The update service runs " + Operation.Name + " for " + Operation.Owner + "."; }
        }

        /// <summary>Name of the running operation, or null.</summary>
        public string OperationName
        {
            get { return Operation?.Name; }
        }

        /// <summary>A property of the running operation: "Owner" is the application that started it.</summary>
        public string GetBusyProperty(string name)
        {
            return name == "Owner" ? Operation?.Owner : null;
        }

        /// <summary>Whether the state asks for a restart.</summary>
        public static bool IsRebootNeeded(ServiceStates state)
        {
            return state == ServiceStates.RebootRequired;
        }

        /// <summary>Whether the service is updating itself; this service never does.</summary>
        public static bool IsSelfOrChainedUpdate(ServiceStates state)
        {
            return false;
        }

        /// <summary>Whether the state is busy.</summary>
        public static bool IsBusyState(ServiceStates state)
        {
            return state == ServiceStates.Busy;
        }
    }
}
