/*
 * Drives the update screen from the shared update view model. When that model reports a new State,
 * the view maps it to one of a fixed set of named visual states and switches its content to that
 * state. The view model is initialized on the first Loaded event, and the current state is applied
 * right after so the screen matches it from the start. Under a right-to-left UI culture the text
 * areas are flipped while the button row keeps left-to-right order.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Torritix.Asimov.Logger;
using Torritix.GUI.Core.Constants;
using Torritix.GUI.Core.Windows;

namespace Torritix.DU.Views
{
    /// <summary>
    /// Interaction logic for UpdateView.xaml
    /// </summary>
    public partial class UpdateView : UserControl
    {
        private readonly ILog _logger;
        /// <summary>
        /// Set on the first Loaded event. WPF can raise Loaded again, for example when the control
        /// is re-added to the visual tree, and this flag keeps Initialize from running a second
        /// time.
        /// </summary>
        private bool _isLoaded;

        public UpdateView()
        {
            // In the designer no logger is created, so _logger stays null there.
            if (!DesignerMode.IsEnabled)
            {
                _logger = LogManager.GetLogger(typeof(UpdateView));
            }

            InitializeComponent();

            // Direction is taken from the thread's UI culture once, at construction, and a later
            // culture change does not re-run this.
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft)
            {
                heading.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                warnings.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                selected.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                NoUpdatesMessageText.FlowDirection = System.Windows.FlowDirection.RightToLeft;

                WelcomeNoteText.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                DriverUpdateText.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                DriverUpdateNoteText.FlowDirection = System.Windows.FlowDirection.RightToLeft;

                maintenance_results.FlowDirection = System.Windows.FlowDirection.RightToLeft;

                progress.FlowDirection = System.Windows.FlowDirection.RightToLeft;

                suspendbitlocker.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                autorestart_option.FlowDirection = System.Windows.FlowDirection.RightToLeft;

                // buttons always Left to Right
                ButtonsGrid.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }

            // loaded event used to enable us to call initialize on the VM after the UIs controls are loaded
            Loaded += UpdateView_Loaded;

            // the visual state follows the state of the VM
            if (!DesignerMode.IsEnabled)
            {
                App.Current.ViewModelLocator.UpdateViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "State")
            {
                // Invoke runs the switch on this control's UI thread and waits for it, since the
                // view model may raise the event from another thread.
                Dispatcher.Invoke(GoToViewModelState);
            }
        }

        private void GoToViewModelState()
        {
            // The state is applied to the root content element, where the visual state groups are
            // looked up, rather than to the control itself, with transitions enabled.
            VisualStateManager.GoToElementState((FrameworkElement)Content, VisualStateOf(App.Current.ViewModelLocator.UpdateViewModel.State), true);
        }

        /// <summary>
        /// The visual state that shows a state of the update process.
        /// </summary>
        private static string VisualStateOf(GUIUpdateProcessState state)
        {
            // Several process states share one screen. For example, PartialDownloadFail and
            // AllDownladFail both show "Maintenance_Update_Downloading", and any state not listed
            // here falls back to "Welcome".
            switch (state)
            {
                case GUIUpdateProcessState.Restart_Pending:
                case GUIUpdateProcessState.RestartGUI:
                case GUIUpdateProcessState.SYSTEM_RESTART:
                    return "Last_Update_Requires_Restart";
                case GUIUpdateProcessState.InitializingUpdate:
                    return "Maintenance_Check_InvColUpdate";
                case GUIUpdateProcessState.ScanningSystem:
                case GUIUpdateProcessState.StartScanning:
                    return "Maintenance_Check_Scanning";
                case GUIUpdateProcessState.DetermineNecessaryUpdates:
                    return "Maintenance_Check_DeterminingUpdates";
                case GUIUpdateProcessState.MainErrorNotice:
                    return "Maintenance_Check_Error";
                case GUIUpdateProcessState.ReviewUpdates:
                    return "Maintenance_Check_AvailableUpdates";
                case GUIUpdateProcessState.ReapplyUpdates:
                case GUIUpdateProcessState.USER_NOTIFICATION:
                    return "Maintenance_Check_AvailableUpdates_Toast";
                case GUIUpdateProcessState.DownloadingUpdate:
                case GUIUpdateProcessState.ReadyForInstall:
                case GUIUpdateProcessState.PartialDownloadFail:
                case GUIUpdateProcessState.AllDownladFail:
                    return "Maintenance_Update_Downloading";
                case GUIUpdateProcessState.InstallingUpdates:
                    return "Maintenance_Update_Installing";
                case GUIUpdateProcessState.UpdatesAppliedNoRestart:
                case GUIUpdateProcessState.UpdatesAppliedWithNoRestart:
                case GUIUpdateProcessState.UPDATE_REPORT:
                    return "Maintenance_Update_Complete";
                case GUIUpdateProcessState.UpdatesApplied:
                    return "Maintenance_Update_CompleteWithRestart";
                case GUIUpdateProcessState.DisplayErrorWarning:
                    return "Maintenance_Update_Error";
                case GUIUpdateProcessState.GetBusyUpdate:
                    return "Blocking_On_Another_Operation_In_Progress";
                case GUIUpdateProcessState.WorkCompleted:
                    return "Blocking_Finished";
                default:
                    return "Welcome";
            }
        }

        private void UpdateView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                e.Handled = true;

                if (_isLoaded)
                {
                    return;
                }
                _isLoaded = true;

                // Initialize comes before the state switch so the first visual state reflects the
                // initialized view model. An exception from either is logged and leaves _isLoaded
                // set, so neither call is retried on a later Loaded.
                App.Current.ViewModelLocator.UpdateViewModel.Initialize();
                GoToViewModelState();

                _logger.Info("UpdateView Loaded");
            }
            catch (Exception exception)
            {
                _logger.Error("Exception Occurred.", exception);
            }
        }

    }
}
