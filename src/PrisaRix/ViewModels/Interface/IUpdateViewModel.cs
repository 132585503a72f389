using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using Torritix.Asimov.Update;
using Torritix.DU.Extensions;
using Torritix.GUI.Core.Constants;

namespace Torritix.DU.ViewModels.Interface
{
    /// <summary>
    /// The interface that defines the Update View Model.
    /// </summary>
    public interface IUpdateViewModel : IViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Completes operations that take place after the view has been initialized.
        /// This method is called by the MainViewModel and should not be called elsewhere.
        /// </summary>
        void Initialize();

        /// <summary>
        /// The current state of the core update process.
        /// </summary>
        GUIUpdateProcessState State
        {
            // The setter is public on the interface, so any holder of an IUpdateViewModel can
            // change the process state.
            get;
            set;
        }

        /// <summary>
        /// List of applicable updates.
        /// </summary>
        List<UpdateComponentViewModel> AvailableUpdates
        {
            // Must stay a List<UpdateComponentViewModel>. UpdateListToSummaryTextConverter and
            // DisplayUpdateName accept only that list type and produce empty output for anything
            // else. Items added in place raise no notification, so reassign the list.
            get;
            set;
        }
        /// <summary>
        /// Check for updates command.
        /// </summary>
        ICommand CheckForUpdatesCommand
        {
            get;
        }

        /// <summary>
        /// A method that is run after the core package has
        /// determined the list of applicable updates.
        /// </summary>
        /// <param name="availableUpdates">List of available update packages.</param>
        /// <param name="modelSupported">Does the system support dup updates.</param>
        /// <param name="report">misc report that is passed for the display.</param>
        void DetermineUpdates_Complete(List<ComponentInfo> availableUpdates, bool modelSupported = true, string report = null);

        /// <summary>
        /// Helper method for creating a list of ComponentInfo from a PrisaRixr list.
        /// </summary>
        /// <param name="list">List of updates from TorritixUpate.</param>
        /// <returns>List of converted ComponentInfo.</returns>
        List<ComponentInfo> MapComponentInfoList(List<PrisaRixPackageInfo> list);

        /// <summary>
        /// The message to indicate the power adapter is removed. 
        /// </summary>
        string PowerAdapterMessage { get; }

        /// <summary>
        /// The message about the peripheral connection. 
        /// </summary>
        string PeripheralConnectionMessage { get; }

        /// <summary>
        /// The message to indicate a self update was found. 
        /// </summary>
        string SelfUpdateFoundInfoMessage { get; }

        /// <summary>
        /// The warning that a self update is pending. 
        /// </summary>
        string SelfUpdatePendingWarningMessage { get; }

        /// <summary>
        /// Whether the system power adapter is connected. 
        /// </summary>
        bool IsSystemPowerAdapterConnected { get; }

        /// <summary>
        /// Get AffectsBitLocker value from Inventory.
        /// </summary>
        bool IsAffectsBitLocker { get; set; }

        /// <summary>
        /// isBitLockerOperationInProgress
        /// </summary>
        bool IsBitLockerOperationInProgress { get; set; }

        /// <summary>
        /// Is Bit locker operation not in progress 
        /// </summary>
        bool IsNotBitLockerOperationInProgress { get; }

        /// <summary>
        /// Get isBitLockerEnabled value from Inventory
        /// </summary>
        bool IsBitLockerEnabled { get; set; }

        /// <summary>
        /// Get autoSuspendBitLocker
        /// </summary>
        bool IsAutomaticallySuspendBitLockerEnabled { get; set; }

        /// <summary>
        /// Paired with LockAutoRestartOption and AutoRestartOptionLockedMessage below, which govern
        /// the auto restart choice on the Options page.
        /// </summary>
        bool AutoRestart { get; set; }

        /// <summary>
        /// Whether the auto restart option in the Options dialog page is locked.
        /// </summary>
        bool LockAutoRestartOption
        {
            get;
            set;
        }

        /// <summary>
        /// AutoRestart Option Lock Message
        /// </summary>
        string AutoRestartOptionLockedMessage
        {
            get;
        }

        /// <summary>
        /// Set the value of user performing activity.
        /// </summary>
        ActivityState Activity
        {
            get;
            set;
        }

        /// <summary>
        /// Updates from PrisaRix.Service
        /// </summary>
        List<PrisaRixPackageInfo> UpdatesFromService
        {
            // Raw PrisaRixPackageInfo entries. MapComponentInfoList turns such a list into
            // ComponentInfo for DetermineUpdates_Complete.
            get;
            set;
        }

        /// <summary>
        /// Results of the update operation.
        /// </summary>
        UpdateResult UpdateResult
        {
            // Consumed by UpdateResultsToTextConverter. A null result there yields empty text.
            get;
            set;
        }
        ICommand SystemRestartCommand
        {
            get;
        }

        /// <summary>
        /// No setter here, so callers through this interface can only observe the flag.
        /// </summary>
        bool IsUpdateOperationInProgress
        {
            get;

        }

        void DoExitBlocking();
    }
}
