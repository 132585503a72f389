/*
 * Handles the buttons of update toast notifications. Assigning CommandId at once runs the matching
 * handler. Download and Install either hand off to a visible main window or run a scan and then a
 * download or install through an InstanceHandler client, waiting for each result before returning.
 * The other handlers bring the main window forward in a given update state or just close the
 * toast. GetApplicableUpdates fills the shared _availableUpdates and UpdateCount, which Download,
 * Install and CanCreateToast then read. ToastResult is true when the toast finished its own work
 * and false when the main window took over.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Interop;
using Torritix.Asimov.Logger;
using Torritix.Asimov.Update;
using Torritix.Asimov.UpdateClient;
using Torritix.Clarity.MVVM;
using Torritix.DU.ViewModels.Interface;
using Torritix.DU.Views;
using Torritix.GUI.Core.Constants;
using UpdateResult = Torritix.DU.Extensions.UpdateResult;
using Torritix.GUI.Core.Interop;
using System.Threading;
using System.Linq.Expressions;
using Torritix.App.Core.ServiceAccessor;
using Torritix.DU.Extensions;
using Torritix.App.Core.Utilities;

namespace Torritix.DU.ViewModels
{
    public sealed class ToastResultViewModel : ViewModel, IToastResultViewModel
    {
        /// <summary>
        /// Starts empty, so reading CommandId before any assignment gives a value that matches no
        /// case in ExecuteCommand.
        /// </summary>
        string _commandId = string.Empty;
        private static readonly ILog _logger = LogManager.GetLogger(typeof(ToastResultViewModel));
        private const string TOAST_REGISTRY_PATH = @"HKEY_LOCAL_MACHINE\SOFTWARE\Torritix\UpdateService\Clients\Update\Remind";
        /// <summary>
        /// Null before the first scan or after a scan that threw; an empty list means the scan ran
        /// but produced no entries. Download, Install and CanCreateToast test for null, not for
        /// emptiness.
        /// </summary>
        private List<PrisaRixPackageInfo> _availableUpdates;
        private const int MAXIMUM_REMINDERS = 12;

        //
        // Summary:
        //     Gets or sets the name of the toast to perform operations.
        public string ToastName { get; set; }

        //
        // Summary:
        //     Gets or sets the command identifier to execute in the View.
        public string CommandId
        {
            get { return _commandId; }
            set
            {
                // The field is stored before ExecuteCommand runs, because the switch reads the
                // value back through the getter. Every assignment runs the command again, even if
                // the value is unchanged, so assigning "Install" twice installs twice.
                _commandId = value;
                this.ExecuteCommand();
            }
        }


        /// <summary>
        /// Gets the number of updates available
        /// </summary>
        public int UpdateCount { get; private set; }

        //
        // Summary:
        //     Gets the result of the toast.
        public bool ToastResult { get; private set; }


        //
        // Summary:
        //     Executes the operation requested by the command identifier.
        private void ExecuteCommand()
        {
            try
            {
                // The match is exact and case-sensitive. An unknown id, or the initial empty id,
                // matches no case and leaves ToastResult unchanged.
                switch (this.CommandId)
                {
                    case "Download":
                        {
                            Download();
                            break;
                        }
                    case "ViewDetail":
                        {
                            ViewDetails();
                            break;
                        }
                    case "Install":
                        {
                            Install();
                            break;
                        }
                    case "Restart":
                        {
                            Restart();
                            break;
                        }
                    case "ShowGUIRestart":
                        {
                            ShowGUIResstart();
                            break;
                        }
                    case "ShowUpdatesAppliedGUI":
                        {
                            ShowUpdatesAppliedGUI();
                            break;
                        }
                    // OK, Hide and Close only mark the toast as finished; they start no other
                    // work.
                    case "OK":
                        {
                            ToastResult = true;
                            break;
                        }
                    case "Hide":
                        {
                            ToastResult = true;
                            break;
                        }
                    case "Close":
                        {
                            ToastResult = true;
                            break;
                        }

                }
            }
            catch (Exception e)
            {
                // Download, GetApplicableUpdates, ViewDetails and Install catch their own errors.
                // Exceptions from ShowGUIResstart, ShowUpdatesAppliedGUI and Restart end up here
                // and are only logged.
                _logger.Error("Error occurred.", e);
            }
        }

        /// <summary>
        /// True only when the main window is a MainWindow and is visible. Both callers run this
        /// inside Dispatcher.Invoke, because WPF window properties must be read on the UI thread.
        /// </summary>
        private bool ShouldViewDetails()
        {
            var mainWindow = Application.Current.MainWindow as MainWindow;
            return mainWindow != null && mainWindow.IsVisible;
        }

        /// <summary>
        /// Asynchronous api to download update from toast.
        /// </summary>
        public void Download()
        {
            try
            {
                // Set before any work, so it stays true if the download fails. It becomes false
                // only if ViewDetails takes over.
                ToastResult = true;
                // Dispatcher.Invoke is synchronous, so the caller waits until the scan and
                // download have both completed.
                App.Current.Dispatcher.Invoke(() =>
                {
                    if (ShouldViewDetails())
                    {
                        ViewDetails();
                    }
                    else
                    {
                        GetApplicableUpdates();
                        if (_availableUpdates != null)
                        {
                            // A default token can never be cancelled, so the download cannot be
                            // stopped from here.
                            CancellationToken downloadUpdateCancelToken = default(CancellationToken);
                            UpdatesDownloadResult downloadResult = null;

                            Progress<OperationProgress> downloadUpdateProgress = new Progress<OperationProgress>();
                            downloadUpdateProgress.ProgressChanged += (sender, status) =>
                            {
                                // Completion is multiplied by 100 before logging, so a value of
                                // 0.25 is logged as 25.
                                _logger.Info(string.Format("Download completion: {0}", status.Completion * 100));
                            };

                            InstanceHandler instanceHandler = new InstanceHandler(App.AppInfo);
                            // .Result blocks until the client's asynchronous download completes,
                            // and the lambda stores that result in downloadResult.
                            instanceHandler.ExecuteClient(T => downloadResult = T.DownloadUpdatesAsync(_availableUpdates, downloadUpdateCancelToken, downloadUpdateProgress).Result, true);

                            _logger.Info("Updates are successfully downloaded");
                            // Cleared after the background download. ViewDetails sets it back to
                            // true when the GUI takes over.
                            App.Current.CanShowMainWindow = false;
                        }
                    }

                });
            }
            catch (Exception e)
            {
                _logger.Error("Error Occurred.", e);
            }
        }

        /// <summary>
        /// Determines which updates are available
        /// </summary>
        public void GetApplicableUpdates()
        {
            // Asks the client for applicable updates and logs them. The list then goes through
            // UpdateViewModel, which decides AvailableUpdates, and the kept entries are mapped
            // back to the service's package objects.
            try
            {
                CancellationToken determineUpdateCancelToken = default(CancellationToken);
                IUpdateViewModel updateViewModel = App.Current.ViewModelLocator.UpdateViewModel;
                ExtendedApplicableUpdatesData applicableUpdates = null;

                Progress<OperationProgress> determineUpdateProgress = new Progress<OperationProgress>();
                determineUpdateProgress.ProgressChanged += (sender, status) =>
                {
                    _logger.Info(string.Format("Stage : {0} Completion : {1}", status.Stage, status.Completion * 100));
                };

                InstanceHandler instanceHandler = new InstanceHandler(App.AppInfo);
                instanceHandler.ExecuteClient(T => applicableUpdates = T.GetApplicableUpdatesDataAsync(cancelToken: determineUpdateCancelToken, progress: determineUpdateProgress).Result, true);

                ScanUtil.LogExtendedScanResults(applicableUpdates, null);

                List<PrisaRixPackageInfo> filteredUpdates = new List<PrisaRixPackageInfo>();

                // If the client returned nothing, filteredUpdates stays empty, so
                // _availableUpdates becomes an empty list with UpdateCount 0 rather than null.
                if ((applicableUpdates != null) && (applicableUpdates.PdkUpdates != null))
                {
                    // Activity and UpdatesFromService are set before DetermineUpdates_Complete
                    // runs, so the update view model already holds the service list when it
                    // processes the mapped components.
                    updateViewModel.Activity = ActivityState.Determine;
                    updateViewModel.UpdatesFromService = applicableUpdates.PdkUpdates;

                    updateViewModel.DetermineUpdates_Complete(App.Current.ViewModelLocator.UpdateViewModel.MapComponentInfoList(applicableUpdates.PdkUpdates));

                    var availableUpdates = updateViewModel.AvailableUpdates.ToComponentInfo();
                    // List.Find returns the first package whose Identifier text equals the
                    // component identifier, or null if none matches. Example: available components
                    // A and B, with service packages B, A and C, give the list A, B, in
                    // AvailableUpdates order.
                    availableUpdates.ForEach(update => filteredUpdates.Add(applicableUpdates.PdkUpdates.Find(serviceUpdate => (update.SoftwareComponent.Identifier == serviceUpdate.Identifier.ToString()))));
                }
                _availableUpdates = filteredUpdates;
                // Reached only on success. After an exception UpdateCount keeps its previous value
                // while _availableUpdates becomes null.
                UpdateCount = _availableUpdates.Count;
            }
            catch (Exception e)
            {
                _logger.Error("Error Occurred.", e);
                _availableUpdates = null;
            }
        }

        /// <summary>
        /// Asynchronous api to display the gui from toast.
        /// </summary>
        private void ViewDetails()
        {
            // Fetched outside the try block so the catch handler can reset its state.
            IUpdateViewModel updateView = App.Current.ViewModelLocator.UpdateViewModel;

            try
            {
                _logger.Info("Notification for updates ready to install/download" + App.Current.IsNotification.ToString());

                App.Current.CanShowMainWindow = true;
                // When called from Download or Install this code already runs on the UI thread,
                // and Dispatcher.Invoke then runs the delegate inline.
                App.Current.Dispatcher.Invoke(() =>
                {
                    if (Application.Current.MainWindow != null && Application.Current.MainWindow is MainWindow)
                    {
                        _logger.Info("Main Window  : Not null");
                        // Maps the process state to a visual state by member name. If a state has
                        // no member of the same name, Enum.Parse throws, and the catch handler
                        // resets the view to StartScanning.
                        GUIVisualState uiWindow = (GUIVisualState)Enum.Parse(typeof(GUIVisualState), updateView.State.ToString());

                        // Splash and home mean no update result is on screen yet, so a new scan is
                        // started. The return leaves only the lambda, so ShowMainWindow still runs
                        // and ToastResult still becomes false.
                        if (uiWindow == GUIVisualState.SplashWindow || uiWindow == GUIVisualState.HomeWindow)
                        {
                            _logger.Info(string.Format("Current visual state {0} is not valid for toast.", uiWindow));
                            App.Current.ViewModelLocator.UpdateViewModel.CheckForUpdatesCommand.Execute(null);
                            return;
                        }
                        else
                        {
                            _logger.Info(string.Format("Current visual state {0} is updated state than toast.", uiWindow));
                        }
                    }
                    else
                    {
                        _logger.Info("Main window is null");
                        // For a newly created window, the scan is deferred until it has loaded,
                        // through MainWindowLoaded.
                        App.Current.DisplaySplash();
                        App.Current.MainWindow = new MainWindow();
                        Application.Current.MainWindow.Loaded += MainWindowLoaded;
                    }
                });

                ShowMainWindow();
                // False tells the caller that the main window, not the toast, now handles the
                // updates.
                ToastResult = false;
            }
            catch (Exception e)
            {
                _logger.Error("Error Occurred", e);
                updateView.Activity = ActivityState.NONE;
                updateView.State = GUIUpdateProcessState.StartScanning;
                App.Current.CanShowMainWindow = true;
            }
        }

        /// <summary>
        /// A one-shot handler: it unsubscribes before starting the scan, so a later Loaded event on
        /// the same window does not scan again.
        /// </summary>
        private void MainWindowLoaded(object sender, RoutedEventArgs arguments)
        {
            Application.Current.MainWindow.Loaded -= MainWindowLoaded;
            App.Current.ViewModelLocator.UpdateViewModel.CheckForUpdatesCommand.Execute(null);
        }

        /// <summary>
        /// Asynchronous api to display the gui with restart prompt.
        /// </summary>
        private void ShowGUIResstart()
        {
            IUpdateViewModel updateViewModel = App.Current.ViewModelLocator.UpdateViewModel;

            // An existing window already in RestartGuiWindow is left as it is. An existing window
            // in any other state is only brought forward, with its state unchanged. Only when no
            // MainWindow exists does this set the restart state and result.
            App.Current.Dispatcher.Invoke(() =>
            {
                if (Application.Current.MainWindow != null && Application.Current.MainWindow is MainWindow)
                {
                    GUIVisualState uiWindow = (GUIVisualState)Enum.Parse(typeof(GUIVisualState), updateViewModel.State.ToString());

                    if (uiWindow == GUIVisualState.RestartGuiWindow)
                    {
                        _logger.Info("GUI already updated.");
                        return;
                    }
                }
                else
                {
                    updateViewModel.State = GUIUpdateProcessState.RestartGUI;
                    // The arguments differ from those in ShowUpdatesAppliedGUI only in the last
                    // one, true here.
                    updateViewModel.UpdateResult = new UpdateResult(0, 0, 0, true);
                }
            });

            // If no MainWindow exists, ShowMainWindow does nothing, so the state set above is only
            // stored.
            ShowMainWindow();
            ToastResult = false;
        }

        /// <summary>
        /// Asynchronous api to display the gui with update applied prompt.
        /// </summary>
        private void ShowUpdatesAppliedGUI()
        {
            IUpdateViewModel updateViewModel = App.Current.ViewModelLocator.UpdateViewModel;

            // Same branching as ShowGUIResstart, but for UpdatesAppliedWindow and
            // UpdatesAppliedWithNoRestart.
            App.Current.Dispatcher.Invoke(() =>
            {
                if (Application.Current.MainWindow != null && Application.Current.MainWindow is MainWindow)
                {
                    GUIVisualState uiWindow = (GUIVisualState)Enum.Parse(typeof(GUIVisualState), updateViewModel.State.ToString());

                    if (uiWindow == GUIVisualState.UpdatesAppliedWindow)
                    {
                        _logger.Info("GUI already updated.");
                        return;
                    }
                }
                else
                {
                    updateViewModel.State = GUIUpdateProcessState.UpdatesAppliedWithNoRestart;
                    updateViewModel.UpdateResult = new UpdateResult(0, 0, 0, false);
                }
            });

            ShowMainWindow();
            ToastResult = false;
        }

        private void ShowMainWindow()
        {
            // Acts only when the main window is a MainWindow. Setting WindowState to Normal
            // restores a minimized window. SetForegroundWindow gets the native window handle,
            // which exists once the window has been shown. Topmost is not reset here.
            App.Current.Dispatcher.Invoke(() =>
            {
                if (Application.Current.MainWindow != null && Application.Current.MainWindow is MainWindow)
                {
                    _logger.Info("Main Window  : Not null");
                    App.Current.MainWindow.Topmost = true;
                    App.Current.MainWindow.WindowState = WindowState.Normal;
                    App.Current.MainWindow.Activate();
                    App.Current.MainWindow.Show();
                    WinApi.SetForegroundWindow(new WindowInteropHelper(App.Current.MainWindow).Handle);
                }
            });
        }


        /// <summary>
        /// Execute the Message for restart from notification.
        /// </summary>
        private void Restart()
        {
            _logger.Info("Restarting system via toast.");

            // Set before the restart command runs, so the toast counts as finished even if the
            // command throws.
            ToastResult = true;
            App.Current.ViewModelLocator.UpdateViewModel.SystemRestartCommand.Execute(null);
        }

        /// <summary>
        /// Asynchronous api to install from toast.
        /// </summary>
        public void Install()
        {
            try
            {
                ToastResult = true;
                // Same flow as Download, but it applies the updates instead of downloading them.
                App.Current.Dispatcher.Invoke(() =>
                {
                    if (ShouldViewDetails())
                    {
                        ViewDetails();
                    }
                    else
                    {
                        GetApplicableUpdates();
                        if (_availableUpdates != null)
                        {
                            CancellationToken installUpdateCancelToken = default(CancellationToken);
                            ExtendedUpdatesApplyResult applyResult = null;

                            Progress<OperationProgress> installUpdateProgress = new Progress<OperationProgress>();
                            installUpdateProgress.ProgressChanged += (sender, status) =>
                            {
                                _logger.Info(string.Format("Stage : {0}", status.Stage));
                            };

                            // Passed as false, and skipSignatureCheck is passed as false.
                            bool autoReboot = false;
                            InstanceHandler instanceHandler = new InstanceHandler(App.AppInfo);
                            instanceHandler.ExecuteClient(T => applyResult = T.ApplyUpdatesAsync(packages: _availableUpdates, cancelToken: installUpdateCancelToken, autoReboot: autoReboot, progress: installUpdateProgress, skipSignatureCheck:false).Result, true);

                            _logger.Info("Updates are successfully Installed");
                            App.Current.CanShowMainWindow = false;
                        }
                    }
                });
            }
            catch (Exception e)
            {
                _logger.Error("Error Occurred.", e);
            }
        }

        /// <summary>
        /// Checks if toast can be created
        /// </summary>
        /// <returns></returns>
        public bool CanCreateToast()
        {
            // Runs a new scan on each call. Returns true only when the scan succeeded and produced
            // at least one entry: a scan that throws leaves null and returns false, and an empty
            // result returns false.
            try 
            {
                GetApplicableUpdates();
                if (_availableUpdates != null)
                {
                    if (UpdateCount > 0)
                    {
                        return true;
                    }
                    else
                    {
                        _logger.Info("Cannot find any available update.");
                        return false;
                    }
                }
                else
                {
                    _logger.Info("Available update is null.");
                    return false;
                }
            }
            catch (Exception e)
            {
                _logger.Error("Error Occurred.", e);
                return false;
            }
        }
    }
}
