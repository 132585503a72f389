/*
 * Routes URI paths under the "du.centennial" schema to a nested provider whose methods carry path
 * templates. Create takes a toast name from the path, loads service settings from the registry,
 * and shows the matching toast. Execute writes a toast name and a command id onto the shared
 * toast-result view model and returns that view model's result. The provider takes the view model
 * from the application's locator when the provider is built. Both methods log any exception and
 * then return false.
 */
using Torritix.Asimov.Configuration;
using Torritix.Asimov.Configuration.Provider;
using Torritix.Asimov.Configuration.Storage;
using Torritix.Asimov.FrameworkCore.Request;
using Torritix.Asimov.FrameworkCore.RequestHandler;
using Torritix.Asimov.Logger;
using Torritix.Asimov.ServiceShell.Configuration;
using Torritix.DU.ViewModels.Interface;
using Torritix.GUI.Core.Toast;
using System;

namespace Torritix.DU.Toast
{
    public sealed class ToastPathHandlerFactory : IUriPathHandlerFactory
    {
        /// <summary>
        /// Gives the handler the methods that the /Create/{toastName} and
        /// /Execute/{toastName}/{commandId} paths invoke.
        /// </summary>
        public class DUCentennialProvider
        {
            /// <summary>
            /// Read once, when the provider is built. The locator's property caches the instance it
            /// resolves first, so reads through the same locator return the same view model.
            /// </summary>
            IToastResultViewModel _toastResultViewModel = (App.Current.ViewModelLocator).ToastResultViewModel;
            private static readonly ILog _logger = LogManager.GetLogger(typeof(DUCentennialProvider));

            /// <summary>
            /// Returns true whenever no exception is thrown. That includes an unrecognised toast
            /// name and a gate that is closed: in both cases no toast is shown.
            /// </summary>
            [UriPathInvoke("/Create/{toastName}")]
            public object Create(string toastName)
            {
                try
                {
                    _logger.Info("instantiating Registry Access For toast.");
                    // Runs on every call, before any toast is chosen. It has to come first because
                    // the PrescribedUpdateScheduledSystemReboot branch reads
                    // ServiceCfg.PrescribedUpdateRebootPending, which this configures from the
                    // registry key.
                    ConfigManager.Configure(typeof(ServiceCfg), new FirstReadLastWriteSelector(new ConfigStorage[] { new RegistryStorage("HKLM\\SOFTWARE\\TORRITIX\\UpdateService\\Service") }), true);
                    _logger.Info("Creating " + toastName + " toast.");
                    // Set before the gate check, so the flag is cleared even when no toast is
                    // shown.
                    App.Current.CanShowMainWindow = false;
                    // When this app-level gate is closed, the only effect is the log line in the
                    // else branch.
                    if (App.CanCreateToast())
                    {
                        // All name matching ignores case, so "newupdatestodownload" also takes
                        // this branch.
                        if (string.Equals(toastName, "NewUpdatesToDownload", StringComparison.InvariantCultureIgnoreCase)
                            || string.Equals(toastName, "MeteredConnection", StringComparison.InvariantCultureIgnoreCase))
                        {
                            toastName = "DownloadReady";
                            // Only the DownloadReady and InstallReady branches check this second
                            // gate on the view model. The reboot, applied and prescribed toasts
                            // show whenever the app-level gate is open.
                            if (_toastResultViewModel.CanCreateToast())
                            {
                                _logger.Info("entering new updates to download stage");
                                // The toast takes the update count from the shared view model as
                                // it stands at this moment.
                                var downloadReadyToast = new DownloadReadyToast(App.AppInfo.Name, _toastResultViewModel.UpdateCount);
                                downloadReadyToast.Show();
                            }
                        }
                        else if (string.Equals(toastName, "NewUpdatesReadyToApply", StringComparison.InvariantCultureIgnoreCase)
                            || string.Equals(toastName, "FirstScanAfterOOBE", StringComparison.InvariantCultureIgnoreCase))
                        {
                            toastName = "InstallReady";
                            if (_toastResultViewModel.CanCreateToast())
                            {
                                var installReadyToast = new InstallReadyToast(App.AppInfo.Name, _toastResultViewModel.UpdateCount);
                                installReadyToast.Show();
                            }
                        }
                        else if (string.Equals(toastName, "RebootRequired", StringComparison.InvariantCultureIgnoreCase)
                            || string.Equals(toastName, "SystemRebootScheduled", StringComparison.InvariantCultureIgnoreCase)
                            || string.Equals(toastName, "UpdatesAppliedRequiresReboot", StringComparison.InvariantCultureIgnoreCase)
                            || string.Equals(toastName, "BIOSUpdatedRequiresReboot", StringComparison.InvariantCultureIgnoreCase))
                        {
                            toastName = "RebootRequired";
                            // Any of the four reboot-related names produces this same toast.
                            var rebootRequiredToast = new RebootRequiredToast(App.AppInfo.Name);
                            rebootRequiredToast.Show();
                        }
                        else if (string.Equals(toastName, "UpdatesApplied", StringComparison.InvariantCultureIgnoreCase))
                        {
                            var updatesAppliedToast = new UpdatesAppliedToast(App.AppInfo.Name);
                            updatesAppliedToast.Show();
                        }
                        else if (string.Equals(toastName, "PrescribedUpdateScheduledSystemReboot", StringComparison.InvariantCultureIgnoreCase))
                        {
                            toastName = "PrescribedUpdateScheduledSystemReboot";
                            _logger.Info("PrescribedUpdateScheduledSystemReboot toast notification shown");
                            // The deadline shown is the pending reboot time plus 60 minutes. For
                            // example, a pending time of 14:00 gives 15:00.
                            var prescribedUpdateScheduledSystemRebootToast = new PrescribedUpdateScheduledSystemRebootToast(App.AppInfo.Name, ServiceCfg.PrescribedUpdateRebootPending.AddMinutes(60));
                            prescribedUpdateScheduledSystemRebootToast.Show();
                        }
                    }
                    else
                    {
                        _logger.Info("GUI is active. No need to create " + toastName + " toast");
                    }
                    return true;
                }
                catch (Exception x)
                {
                    _logger.Error("Error", x);
                }
                // Reached only after an exception in the try block has been logged.
                return false;
            }

            /// <summary>
            /// Stores toastName and commandId on the shared view model and then reads ToastResult.
            /// Both values stay on the view model after the call returns.
            /// </summary>
            [UriPathInvoke("/Execute/{toastName}/{commandId}")]
            public object Execute(string toastName, string commandId)
            {
                try
                {
                    _toastResultViewModel.ToastName = toastName;
                    _toastResultViewModel.CommandId = commandId;
                    return _toastResultViewModel.ToastResult;
                }
                catch (Exception x)
                {
                    _logger.Error("Error", x);
                }
                return false;
            }

        }
    
        /// <summary>
        /// Only the exact, case-sensitive schema "du.centennial" is accepted, and each call returns
        /// a new handler. Any other schema throws an ArgumentException whose message names the
        /// schema and this factory's full type name.
        /// </summary>
        public IUriPathHandler GetUriPathHandler(string schema)
        {
            switch (schema)
            {
                case ("du.centennial"):
                    return new UriPathHandler<DUCentennialProvider>();
                default:
                    throw new ArgumentException(
                        "'" + schema + "' schema is not supported by '" + this.GetType().FullName + "'");
            }
        }
    }
}
