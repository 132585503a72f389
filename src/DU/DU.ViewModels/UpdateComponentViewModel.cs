using System;
using System.Windows;
using System.Windows.Input;
using Torritix.DU.Extensions;
using Torritix.Clarity.MVVM;
using Torritix.App.Core.Configuration;
using System.Diagnostics;
using Torritix.Asimov.Logger;
using Torritix.GUI.Core.Constants;
using System.Globalization;

namespace Torritix.DU.ViewModels
{
    /// <summary>
    /// View Model for Component's information and actions
    /// </summary>
    public class UpdateComponentViewModel : ViewModel
    {
        /// <summary>
        /// The static flags are machine-wide and shared by every component view model. Their
        /// setters raise no change notifications, so bound views refresh only when something else
        /// notifies.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(typeof(UpdateComponentViewModel));
        private static bool _isPowerAdapterConnected = false;
        private static bool _isBitLockerOperationInProgress = false;
        private static bool _isBitLockerEnabled = false;
        private static bool _isAutomaticallySuspendBitLockerEnabled = false;

        private delegate void StaticPropertyValueChangedCallback();

        /// <summary>
        /// Indicates whether the update is a prerequisite or not
        /// </summary>
        public bool IsPrerequisite
        {
            // A component is a prerequisite exactly when PrerequisiteFor is set.
            get { return Info.PrerequisiteFor != null; }
        }       

        /// <summary>
        /// Indicates whether the dock Update icon should be displayed
        /// </summary>
        public bool DisplayDockUpdateIcon
        {
            get
            {
                return Info.IsDockUpdate;
            }
        }

        /// <summary>
        /// Static flag to indicate whether the Dock Update category arrow is checked or not
        /// Used to determine whether the dock-related software components should also be checked.
        /// </summary>
        public static bool IsDockSelected { get; set; }

        /// <summary>
        /// Static flag to indicate whether the power adapter is currently connected or not
        /// </summary>
        public static bool IsPowerAdapterConnected
        {
            get
            {
                return _isPowerAdapterConnected;
            }

            set
            {
                _isPowerAdapterConnected = value;
            }
        }

        /// <summary>
        /// Indicates whether the software component has dependent update
        /// </summary>
        public bool HasDependency
        {
            get { return Info.HasDependency; }
        }

        /// <summary>
        /// Indicates whether the software component is a dependent update
        /// </summary>
        public bool IsDependency
        {
            get { return Info.IsDependency; }
        }

        /// <summary>
        /// Indicates whether the software component's update requires power adapter to be connected
        /// </summary>
        public bool RequiresPowerAdapter
        {
            // Both power-adapter update types need the adapter. Only the variant without
            // post-reboot also counts as affecting BitLocker.
            get { return Info.UpdateType == ComponentUpdateType.PowerAdapterRequirePreUpdate || Info.UpdateType == ComponentUpdateType.PowerAdapterRequirePreUpdateWithPostReboot; }
        }

        /// <summary>
        /// Indicates whether the software component's update is blocked due to power adapter is not connected
        /// </summary>
        public bool IsPowerAdapterConnectionRequired
        {
            get { return RequiresPowerAdapter && (!IsPowerAdapterConnected); }
        }

        /// <summary>
        /// Indicates whether the software component's update affects Bitlocker or not.
        /// </summary>
        public bool AffectsBitLocker
        {
            get { return Info.UpdateType == ComponentUpdateType.PowerAdapterRequirePreUpdate; }
        }

        /// <summary>
        /// Static flag to indicate whether a Bitlocker operation is currently in progress
        /// </summary>
        public static bool IsBitLockerOperationInProgress
        {
            get
            {
                return _isBitLockerOperationInProgress;
            }

            set
            {
                _isBitLockerOperationInProgress = value;
            }
        }

        /// <summary>
        /// Indicates whether the software component's update is blocked due to Bitlocker operation is currently in progress
        /// </summary>
        public bool IsBlockedDueToBitLockerOperationInProgress
        {
            get { return this.AffectsBitLocker && IsBitLockerOperationInProgress; }
        }

        /// <summary>
        ///  Static flag to indicate whether the Bitlocker is currently enabled on the machine or not
        /// </summary>
        public static bool IsBitLockerEnabled
        {
            get
            {
                return _isBitLockerEnabled;
            }

            set
            {
                _isBitLockerEnabled = value;
            }
        }

        /// <summary>
        ///  Static flag to indicate whether the Bitlocker should be automatically suspended or not
        /// </summary>
        public static bool IsAutomaticallySuspendBitLockerEnabled
        {
            get
            {
                return _isAutomaticallySuspendBitLockerEnabled;
            }

            set
            {
                _isAutomaticallySuspendBitLockerEnabled = value;
            }
        }

        /// <summary>
        /// Indicates whether the software component's update is blocked due to Bitlocker is enabled, should be suspended and 
        /// the feature to automatically suspends Bitlocker is disabled
        /// </summary>
        public bool IsBitLockerSuspensionRequired
        {
            // This differs from IsBitLockerToBeAutomaticallySuspended only in the auto-suspend
            // flag, so at most one of the two is true. Example: BitLocker on and auto-suspend off
            // blocks the install; with auto-suspend on, the install is allowed.
            get { return this.AffectsBitLocker && !IsBitLockerOperationInProgress && IsBitLockerEnabled && !IsAutomaticallySuspendBitLockerEnabled; }
        }

        /// <summary>
        /// Indicates whether the software component's update would required Bitlocker to be automatically suspended or not
        /// </summary>
        public bool IsBitLockerToBeAutomaticallySuspended
        {
            get { return this.AffectsBitLocker && !IsBitLockerOperationInProgress && IsBitLockerEnabled && IsAutomaticallySuspendBitLockerEnabled; }
        }

        /// <summary>
        /// Indicates whether the software component's update is a dock update and the current system is indeed  
        /// installing Dock updates when applicable.
        /// </summary>        
        public bool EnableToolTip
        {
            get
            {
                // True when a dock update is allowed but disabled only by its own flag while the
                // dock category is unchecked.
                if (!IsDockSelected && Info.IsDockUpdate && !IsUpdateEnabled && IsInstallAllowedDockUpdates )
                {
                    return true;
                }
                return false;
            }

        }
        /// <summary>
        /// Indicates whether the software component update is allowed or not
        /// - If the machine is not power adapter and the software component's update is prerequisite 
        /// - If the Bitlocker operation is currently in progress and the software component's update is an Bitlocker operation
        /// - If the Bitlocker is currently ON, should be Suspended, Bitlocker suspension should be done by the user
        /// </summary>
        public bool IsInstallAllowed
        {
            get
            {
                bool retVal = true;
                
                // Any one of the three blocking conditions is enough to forbid the install.
                if ((IsPowerAdapterConnectionRequired) ||
                    (IsBlockedDueToBitLockerOperationInProgress) ||
                    (IsBitLockerSuspensionRequired))
                {
                    retVal = false;
                }
                return retVal;
            }
        }

        bool _isUpdateEnabled = true;
        /// <summary>
        /// Indicates whether the software component should be updated or not
        /// </summary>
        public bool IsUpdateEnabled
        {
            get
            {
                // An allowed dock update under a selected dock category always reads as disabled,
                // whatever _isUpdateEnabled holds.
                if (IsDockSelected && Info.IsDockUpdate && IsInstallAllowedDockUpdates)
                {
                    return false;
                }
                    return this.IsInstallAllowed && _isUpdateEnabled;
                
            }
            set
            {
                // The setter only stores the flag; the getter can still return false.
                base.SetProperty<bool>(ref _isUpdateEnabled, value, "IsUpdateEnabled");
            }
        }

        /// <summary>
        /// Indicates whether the software component's update is allowed or not if its a Dock update
        /// - If the machine is not power adapter and the software component's update is prerequisite 
        /// - If the Bitlocker operation is currently in progress and the software component's update is an Bitlocker operation
        /// - If the Bitlocker is currently ON, should be Suspended, Bitlocker suspension should be done by the user
        /// </summary>
        public bool IsInstallAllowedDockUpdates
        {
            get
            {
                bool retVal = true;

                // The conditions are identical to IsInstallAllowed, so the two properties always
                // agree.
                if ((IsPowerAdapterConnectionRequired) ||
                    (IsBlockedDueToBitLockerOperationInProgress) ||
                    (IsBitLockerSuspensionRequired))
                {
                    retVal = false;
                }
                return retVal;
                
            }
        }

        bool _isVisible = true;
        /// <summary>
        /// Indicates whether the software component should be visible or not
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                base.SetProperty<bool>(ref _isVisible, value, "IsVisible");
            }
        }

        bool _isSelected = true;
        /// <summary>
        /// Indicates whether the software component should be installed or not
        /// </summary>
        public bool IsSelected
        {
            get
            {
                // A blocked dock update clears the shared IsDockSelected for every instance and
                // then falls through to the checks below.
                if (IsDockSelected && Info.IsDockUpdate)
                {
                    if (IsInstallAllowedDockUpdates != true)
                    {
                        IsDockSelected = false;
                    }
                    else
                        return _isSelected;
                }

                if (!IsDockSelected && Info.IsDockUpdate && !IsUpdateEnabled)
                {
                    return false;
                }

                if (!this.IsInstallAllowed)
                {
                    return false;
                }
                return _isSelected;
            }
            set
            {
                // The setter only stores the choice; the getter can still return false when the
                // install is blocked.
                base.SetProperty<bool>(ref _isSelected, value, "IsSelected");
            }
        }

        /// <summary>
        /// Gets component info
        /// </summary>
        public ComponentInfo Info { get; private set; }

        /// <summary>
        /// Creates a ViewModel with specific component information
        /// </summary>
        /// <param name="info">Component Information</param>
        public UpdateComponentViewModel(ComponentInfo info)
        {
            // Rejecting null here means Info is never null afterwards, so the property getters can
            // dereference it without checks.
            if (info == null)
            {
                _logger.Error("Exception Occurred. Component Info is null");
                throw new ArgumentNullException("Component Info");
            }
            Info = info;
        }

        /// <summary>
        /// Indicates whether the software component is an PrisaRix update or not
        /// </summary>
        public bool IsSelfUpdate
        {
            get
            {
                return this.Info.IsSelfUpdatePackage ;
            }
        }

        DelegateCommand<string> _launchUpdateWebLinkCmd;

        /// <summary>
        /// Gets command for Launching the Support Link
        /// </summary>
        public ICommand LaunchUpdateWebLinkCommand
        {
            get
            {
                if (_launchUpdateWebLinkCmd == null)
                {
                    // Created on first use and reused after that.
                    _launchUpdateWebLinkCmd = new DelegateCommand<string>(DoLaunchUpdateWebLink);
                }
                return _launchUpdateWebLinkCmd;
            }
        }

        /// <summary>
        /// Launch the web link in the default browser.
        /// </summary>
        private void DoLaunchUpdateWebLink(string id)
        {    
            string packageUrl = string.Empty;

            //modify the default metadata url based on the support service url and language 

            string[] parts = CultureInfo.CurrentCulture.Name.Split('-');
            // Example: "en-US" gives "en" and "US", "de" gives "de" and an empty region, and
            // "zh-Hans-CN" gives "zh" and "Hans".
            var currentLanguage = parts[0]; // en
            var currentRegion = parts.Length > 1 ? parts[1] : string.Empty; // US

            // The id, language and region fill format arguments 0, 1 and 2 of the configured URL.
            packageUrl = string.Format(CommonCfg.TorritixSupportInfoUrl, id, currentLanguage, currentRegion); 

            try
            {
                // UseShellExecute is required to open a URL in the default handler. Failures are
                // only logged.
                Process.Start(new ProcessStartInfo(packageUrl) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                _logger.Error("Exception Occurred.", e);
            }
        }

    }
}
