/*
 * Backs a system information window: it asks a client service for a hardware and software
 * inventory, turns it into a flat list of display rows, and can save that list as an XML file.
 * GetInventoryData builds the list in a local variable and publishes it through DetailListing only
 * at the end, whether it succeeded or not, so bindings see one change. IsEmpty,
 * IsSystemDetailAvailable and CanExport all read the same list, and IsEmpty also reads the loading
 * flag. The close command can ask the service to cancel a running scan before it closes the
 * window, and it turns the export and close buttons off while it does so.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using Torritix.App.Core;
using Torritix.App.Core.Configuration;
using Torritix.App.Core.ServiceAccessor;
using Torritix.Asimov.FrameworkCore;
using Torritix.Asimov.Logger;
using Torritix.Asimov.ServiceShell.Core;
using Torritix.Asimov.Update;
using Torritix.Asimov.UpdateClient;
using Torritix.Asimov.WindowsManagement;
using Torritix.Clarity.Controls;
using Torritix.Clarity.MVVM;
using Torritix.DU.ViewModels.Interface;
using Torritix.GUI.Core.Extensions;
using Torritix.GUI.Core.Constants;
using Microsoft.Win32;

namespace Torritix.DU.ViewModels
{
    public class SystemDetailsViewModel : ViewModel,
                                          ISystemDetailsViewModel
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(SystemDetailsViewModel));
        #region Properties

        private DelegateCommand<Torritix_Window> _exportCmd;

        /// <summary>
        /// Sort state starts from the stored settings, and the setters below write it back.
        /// </summary>
        private ListSortDirection _sortDirection = DUCfg.SystemDetailsSortDirection;
        private List<SystemDetailsEntryItem> _sysDetailsList;

        private string _sortValue = DUCfg.SystemDetailsSortColumn;

        public ICommand ExportCommand
        {
            get
            {
                if (_exportCmd == null)
                {
                    _exportCmd = new DelegateCommand<Torritix_Window>(DoExport, CanExport);
                }

                return _exportCmd;
            }
        }

        public ListSortDirection SortDirection
        {
            get
            {
                return _sortDirection;
            }

            set
            {
                // The setting is written only when the value really changes; SetProperty still
                // runs either way.
                if (_sortDirection != value)
                {
                    DUCfg.SystemDetailsSortDirection = value;
                }

                SetProperty(ref _sortDirection, value);
            }
        }

        public List<SystemDetailsEntryItem> DetailListing
        {
            get
            {
                return _sysDetailsList;
            }

            set
            {
                // IsEmpty and IsSystemDetailAvailable are derived from this list, so they are
                // named here to be refreshed along with it.
                SetProperty(ref _sysDetailsList, value, "DetailListing", "IsEmpty", "IsSystemDetailAvailable");
            }
        }

        public bool IsEmpty
        {
            get
            {
                // While a scan runs the view does not count as empty, so the empty-state message
                // is not shown mid-load; a null list counts as empty.
                if (_isLoading)
                {
                    return false;
                }

                if (_sysDetailsList == null)
                {
                    return true;
                }

                return _sysDetailsList.Count == 0;
            }
        }

        public bool IsSystemDetailAvailable
        {
            get
            {
                // With a null list the lifted comparison gives null, which counts as false.
                if (_sysDetailsList?.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }

        private bool _isLoading;

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }

            private set
            {
                SetProperty(ref _isLoading, value);
            }
        }

        public string SortColumn
        {
            get
            {
                return _sortValue;
            }

            set
            {
                if (_sortValue != value)
                {
                    DUCfg.SystemDetailsSortColumn = value;
                }

                SetProperty(ref _sortValue, value);
            }
        }

        private string _inventoryScanWarningMessage;

        public string InventoryScanWarningMessage
        {
            get
            {
                return _inventoryScanWarningMessage;
            }
            set
            {
                SetProperty(ref _inventoryScanWarningMessage, value);
            }
        }

        private DelegateCommand<Torritix_Window> _systemInformationCloseCmd;

        public ICommand SystemInformationCloseCommand
        {
            get
            {
                if (_systemInformationCloseCmd == null)
                {
                    _systemInformationCloseCmd = new DelegateCommand<Torritix_Window>(CancelICOperation);
                }

                return _systemInformationCloseCmd;
            }
        }

        /// <summary>
        /// Both buttons start enabled; CancelICOperation turns them off, and
        /// CloseSystemInformationWindow turns them back on.
        /// </summary>
        private bool _isExportEnable = true;
        public bool IsExportEnable
        {
            get
            {
                return _isExportEnable;
            }

            set
            {
                SetProperty(ref _isExportEnable, value);
            }
        }

        private bool _isCloseEnable = true;
        public bool IsCloseEnable
        {
            get
            {
                return _isCloseEnable;
            }
            set
            {
                SetProperty(ref _isCloseEnable, value);
            }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// async void: callers can't await it or catch its errors. Every outcome is reported
        /// through DetailListing, IsLoading and InventoryScanWarningMessage.
        /// </summary>
        public async void GetInventoryData()
        {
            _logger.Info("Entering GetInventoryData()");
            var sysDetailsList = new List<SystemDetailsEntryItem>();
            // Clears the list that is bound now; the new rows go into sysDetailsList and replace
            // it at the end.
            DetailListing?.Clear();

            try
            {
                InventoryData inventoryData = null;

                var instanceHandler = new InstanceHandler(App.AppInfo);
                IsLoading = true;
                await instanceHandler.ExecuteClientTask(client =>
               {
                   // .Result blocks inside the client task, and any failure comes out wrapped in
                   // an AggregateException, which the catch blocks below handle.
                   inventoryData = client.GetInventoryDataAsync(CancellationToken.None, new Progress<OperationProgress>()).Result;
               }, true);

                // This runs only on success; after a failure the flag is cleared again after the
                // catch blocks.
                IsLoading = false;

                if (inventoryData != null)
                {
                    var osInfo = string.Empty;
                    var osDetails = inventoryData.Inventory.OperatingSystem;
                    if (osDetails != null)
                    {
                        var osDetailsEntry = new SystemDetailsEntryItem();
                        // Takes the OS caption from the management service. If that gives nothing,
                        // a localized fallback name is used below.
                        new ServiceHandler<IWin32_OperatingSystem>(ServiceFactoryPool.Get("WindowsManagement.Principal")).ExecuteCommand(T => { var win32OsModel = T.Get(); osInfo = win32OsModel.Caption; }, 3);

                        osDetailsEntry.ComponentType = (string)Application.Current.FindResource("localSysDetailsOS");
                        // With Version "10.0" and SpVersion "1" this gives "10.0(SP 1)"; with a
                        // blank SpVersion it gives just "10.0", or "" if Version is null.
                        osDetailsEntry.Version = osDetails.SpVersion == null || String.IsNullOrWhiteSpace(osDetails.SpVersion)  ? osDetails.Version ?? "" : osDetails.Version + "(SP " + osDetails.SpVersion + ")";
                        if (String.IsNullOrWhiteSpace(osInfo))
                            osInfo = (string)Application.Current.FindResource("localMicrosoftWindows");
                        // For example a caption of "Windows" and Architecture "x64" gives "Windows
                        // (x64)".
                        osDetailsEntry.Display = String.Format("{0} ({1})", osInfo, osDetails.Architecture);
                        sysDetailsList.Add(osDetailsEntry);
                    }

                    // Each known device kind adds its shared fields through
                    // UpdateDeviceDetailsInfo plus one field that only that kind has. A device of
                    // any other kind is skipped with no row.
                    foreach (var currentDevice in inventoryData.Inventory.DeviceList)
                    {
                        if (currentDevice is InventoryPciDevice)
                        {
                            var pciDevice = currentDevice as InventoryPciDevice;
                            SystemDetailsEntryItem deviceInfo;
                            UpdateDeviceDetailsInfo(pciDevice, out deviceInfo);
                            deviceInfo.Device = pciDevice.DeviceId;
                            sysDetailsList.Add(deviceInfo);
                        }
                        else if (currentDevice is InventoryAcpiPnpDevice)
                        {
                            var acpiPnPDevice = currentDevice as InventoryAcpiPnpDevice;
                            SystemDetailsEntryItem deviceInfo;
                            UpdateDeviceDetailsInfo(acpiPnPDevice, out deviceInfo);
                            deviceInfo.HardwareID = acpiPnPDevice.HardwareId;
                            sysDetailsList.Add(deviceInfo);
                        }
                        else if (currentDevice is InventoryComponentDevice)
                        {
                            var inventoryComponentDevice = currentDevice as InventoryComponentDevice;
                            SystemDetailsEntryItem deviceInfo;
                            UpdateDeviceDetailsInfo(inventoryComponentDevice, out deviceInfo);
                            deviceInfo.ServiceTag = inventoryComponentDevice.ServiceTag;
                            sysDetailsList.Add(deviceInfo);
                        }
                        else if (currentDevice is InventoryApplicationComponentDevice)
                        {
                            var appComponentDevice = currentDevice as InventoryApplicationComponentDevice;
                            SystemDetailsEntryItem deviceInfo;
                            UpdateDeviceDetailsInfo(appComponentDevice, out deviceInfo);
                            deviceInfo.PackageFamilyName = appComponentDevice.PackageFamilyName;
                            sysDetailsList.Add(deviceInfo);
                        }
                        else if (currentDevice is InventoryExtensionDevice)
                        {
                            var extensionDevice = currentDevice as InventoryExtensionDevice;
                            SystemDetailsEntryItem deviceInfo;
                            UpdateDeviceDetailsInfo(extensionDevice, out deviceInfo);
                            deviceInfo.ExtensionID = extensionDevice.ExtensionID;
                            sysDetailsList.Add(deviceInfo);
                        }
                        else if (currentDevice is InventorySoftwareComponentDevice)
                        {
                            var softwareCompDevice = currentDevice as InventorySoftwareComponentDevice;
                            SystemDetailsEntryItem deviceInfo;
                            UpdateDeviceDetailsInfo(softwareCompDevice, out deviceInfo);
                            deviceInfo.SoftwareComponentClassID = softwareCompDevice.SoftwareComponentClassID;
                            sysDetailsList.Add(deviceInfo);
                        }
                    }
                }
            }
            catch (ServiceBusyException inEx)
            {
                _logger.Error(inEx.Message, inEx);
                InventoryScanWarningMessage = (string)Application.Current.FindResource("localInventoryCollectorServiceBusyWarning");
            }
            catch (RemoteDownloadException inEx)
            {
                _logger.Error(inEx.Message, inEx);
                InventoryScanWarningMessage = (string)Application.Current.FindResource("localNetworkConnectionErrorMessage");
            }
            catch (OperationCanceledException inEx)
            {
                _logger.Error(inEx.Message, inEx);
                InventoryScanWarningMessage = (string)Application.Current.FindResource("localCancelling");
            }
            catch (ServiceBlockedException inEx)
            {
                _logger.Error(inEx.Message, inEx);
                InventoryScanWarningMessage = (string)Application.Current.FindResource("localInventoryCollectorServiceBusyWarning");
            }
            catch (AggregateException ex)
            {
                // A cancelled update operation counts as a normal end and gets an informational
                // message, not an error.
                if (ex.InnerException is UpdateOperationCancellationException)
                {
                    InventoryScanWarningMessage = (string)Application.Current.FindResource("localOperationCompletedInfo");
                    _logger.Info("Service operation has been canceled. Service is available now.");
                }
                else
                {
                    InventoryScanWarningMessage = (string)Application.Current.FindResource("localProblemCheckingOperationProgressWarning");
                    _logger.Error("Error occurred while checking if the service operation has completed.", ex);
                    _logger.Warn("Exiting checking for service busy state.");
                }
            }
            catch (Exception ex)
            {
                // Exceptions that are not caught directly are tested with helper checks in this
                // order: service busy, remote download, cancellation, then service init. The first
                // match picks the message.
                string exceptionMessage = string.Empty;

                if (ex.InnerException != null
                    && ServiceBusyException.IsServiceBusyException(ex, ref exceptionMessage))
                {
                    _logger.Error(exceptionMessage, ex);
                    InventoryScanWarningMessage = (string)Application.Current.FindResource("localInventoryCollectorServiceBusyWarning");

                }
                else if (ex.InnerException != null &&
                    RemoteDownloadException.IsRemoteDownloadException(ex, out exceptionMessage))
                {
                    _logger.Error(exceptionMessage, ex);
                    InventoryScanWarningMessage = (string)Application.Current.FindResource("localNetworkConnectionErrorMessage");
                }
                else if (ex.InnerException != null &&
                    ExceptionUtility.CheckExceptionType<OperationCanceledException>(ex, ref exceptionMessage))
                {
                    _logger.Error(exceptionMessage, ex);
                    InventoryScanWarningMessage = (string)Application.Current.FindResource("localCancelling");
                }
                else if (ex.InnerException != null && ServiceBlockedException.IsExceptionServiceInit(ex))
                {
                    _logger.Error(ex.Message, ex);
                    InventoryScanWarningMessage = (string)Application.Current.FindResource("localInventoryCollectorServiceBusyWarning");
                }
                else if (ex.InnerException != null)
                {
                    _logger.Error(exceptionMessage, ex);
                    InventoryScanWarningMessage = (string)Application.Current.FindResource("localSysDetailsNoInventory");
                }
                else
                {
                    // With no inner exception the error is only logged and no warning is set.
                    _logger.Error(ex.Message, ex);
                }
            }

            IsLoading = false;
            // Publishing the list here raises the change events for the list and for IsEmpty and
            // IsSystemDetailAvailable, after IsLoading has been cleared.
            DetailListing = sysDetailsList;
        }

        /// <summary>
        /// Fills the fields every device kind shares, using the device's first Application entry.
        /// First() throws if that collection is empty.
        /// </summary>
        private static void UpdateDeviceDetailsInfo(InventoryDevice inventoryDevice, out SystemDetailsEntryItem deviceDetails)
        {
            deviceDetails = new SystemDetailsEntryItem();
            var componentType = inventoryDevice.Application.First().ComponentType.ToString();
            // A resource named "localSysDetails" plus the component type gives the localized
            // label. If there is no such resource, TryFindResource returns null and the plain type
            // string is shown.
            var transferrableComponentType = (string)Application.Current.TryFindResource("localSysDetails" + componentType);
            if (transferrableComponentType != null)
            {
                componentType = transferrableComponentType;
            }
            deviceDetails.ComponentType = componentType;
            // A PackageVersion of "0" means the device's Version is shown instead. For example
            // PackageVersion "0" with Version "2.1" shows "2.1", while PackageVersion "3.0" shows
            // "3.0".
            deviceDetails.Version = inventoryDevice.Application.First().PackageVersion == "0" ? inventoryDevice.Application.First().Version : inventoryDevice.Application.First().PackageVersion;
            deviceDetails.Display = inventoryDevice.Description;
        }

        private bool CanExport(Torritix_Window owner)
        {
            // Export is offered only when at least one row exists.
            return (_sysDetailsList != null) && (_sysDetailsList.Count > 0);
        }

        private void DoExport(Torritix_Window owner)
        {
            _logger.Info("Exporting system details started");
            // Without an owner nothing happens, and the shade is never lowered.
            if (owner == null)
            {
                return;
            }
            // ShadeDown here is paired with ShadeUp at the end. Both run on every path after this
            // point, because errors from the save are caught.
            owner.ShadeDown();

            // The process working directory is saved so it can be put back after the file dialog,
            // which may change it.
            string saveDir = Environment.CurrentDirectory;

            SaveFileDialog saveFileDialog = new SaveFileDialog()
            {
                Title = (string)Application.Current.FindResource("localSysDetailsExportDialogTitle"),
                FileName = (string)Application.Current.FindResource("localSysDetailsDefaultFileName"),
                DefaultExt = (string)Application.Current.FindResource("localSysDetailsDefaultExt"),
                Filter = (string)Application.Current.FindResource("localSysDetailsDefaultFileFilter"),
                FilterIndex = 0,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                CheckPathExists = true,
                OverwritePrompt = true
            };

            // ShowDialog returns a nullable bool, so a cancelled or dismissed dialog (false or
            // null) skips the export.
            var result = saveFileDialog.ShowDialog(owner);

            if (result == true)
            {
                try
                {
                    ExportInventory(saveFileDialog.FileName);
                }

                catch (Exception ex)
                {
                    // Stores the target path on the exception so it is in the log. The user is
                    // then shown the general application error.
                    ex.Data.Add("TargetFile", saveFileDialog.FileName);
                    _logger.Error("Exception Occurred.", ex);
                    App.Current.ViewModelLocator.MainViewModel.ApplicationError(ApplicationErrorType.ApplicationError, true);
                }
            }

            Environment.CurrentDirectory = saveDir;
            owner.ShadeUp();
            _logger.Info("Exporting system details ended");
        }

        private void ExportInventory(string exportFilePath)
        {
            try
            {
                // Writes DetailListing as an XML list of entries. The StreamWriter creates the
                // file or overwrites an existing one; the dialog has already asked before
                // overwriting.
                XmlSerializer serializerObj = new XmlSerializer(typeof(List<SystemDetailsEntryItem>));

                using (TextWriter tw = new StreamWriter(exportFilePath))
                {
                    serializerObj.Serialize(tw, DetailListing);
                }

                _logger.Info("File exported successfully.");
            }
            catch (Exception ex)
            {
                // Logs here and rethrows, so DoExport can add the file path and show the error.
                _logger.Error("Exception Occurred.", ex);
                throw;
            }
        }

        private async void CancelICOperation(Torritix_Window dialog)
        {
            try
            {
                // Cancellation is only requested while a scan is running; otherwise the window
                // simply closes.
                if (_isLoading)
                {
                    IsCloseEnable = false;
                    IsExportEnable = false;
                    // Sets the field directly, so no change event is raised and the view keeps its
                    // loading state until GetInventoryData finishes.
                    _isLoading = false;
                    // Uses a new InstanceHandler, separate from the one the running scan uses, to
                    // send the cancel request to the service.
                    await new InstanceHandler(App.AppInfo).ExecuteClientTask(T => { T.CancelCurrentOperation(); }, false);
                }
            }
            catch (Exception ex)
            {
                // If the cancel request fails, the loading state is cleared through the property
                // so the view updates. The window still closes below.
                IsLoading = false;
                _logger.Error(ex.Message, ex);
            }

            CloseSystemInformationWindow(dialog);
        }

        /// <summary>
        /// Turns the buttons back on before closing, so the next time this view model is shown they
        /// start enabled. With a null dialog they stay disabled.
        /// </summary>
        private void CloseSystemInformationWindow(Torritix_Window dialog)
        {
            if (dialog != null)
            {
                IsCloseEnable = true;
                IsExportEnable = true;
                dialog.Close();
            }
        }
        #endregion
    }
}
