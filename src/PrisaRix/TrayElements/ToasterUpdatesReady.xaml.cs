/*
 * Handles the tray toast shown when updates are ready or applied, choosing what each click does
 * from state flags on App.Current. The constructor sets right-to-left layout when the UI culture
 * needs it and hooks balloon closing. When a reboot or applied update is pending, it also attaches
 * a one-shot MouseDown handler that opens the restart or update-report view. Button handlers close
 * the popup, then download, install, restart, show details or shut the app down. The paths that
 * open the main window end in LaunchGUI, which creates the window if needed, brings it forward and
 * disposes the tray icon.
 */
using Torritix.Asimov.Logger;
using Torritix.DU.ViewModels;
using Torritix.GUI.Core.Constants;
using Torritix.GUI.Core.Interop;
using Torritix.GUI.Core.TrayElements;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;

namespace Torritix.DU.TrayElements
{
    public partial class ToasterUpdatesReady
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(ToasterUpdatesReady));

        public delegate void ToasterClickedDelegate();
        /// <summary>
        /// Raised through ToasterClicked; the null-conditional invoke skips it when nothing has
        /// subscribed.
        /// </summary>
        public ToasterClickedDelegate OnToasterClicked;

        public delegate void CancelClickedDelegate();
        /// <summary>
        /// Raised through CancelClicked and skipped the same way when left null.
        /// </summary>
        public CancelClickedDelegate OnCancelClicked;

        /// <summary>
        /// Set once the balloon starts closing and never cleared, so hovering can no longer reset
        /// the close timer.
        /// </summary>
        private bool isClosing;
        public ViewModelLocator ViewModelLocator { get; }

        public void ToasterClicked()
        {
            OnToasterClicked?.Invoke();
        }

        public void CancelClicked()
        {
            OnCancelClicked?.Invoke();
        }

        public String Message
        {
            get => (String)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        /// <summary>
        /// The default is an empty string rather than null, so bindings read "" until a message is
        /// set.
        /// </summary>
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(String), typeof(ToasterUpdatesReady), new FrameworkPropertyMetadata(""));

        public String BalloonTitle
        {
            get => (String)GetValue(BalloonTitleProperty);
            set => SetValue(BalloonTitleProperty, value);
        }

        public static readonly DependencyProperty BalloonTitleProperty = DependencyProperty.Register("BalloonTitle", typeof(String), typeof(ToasterUpdatesReady), new FrameworkPropertyMetadata(""));

        public String BalloonIcon
        {
            get { return (String)GetValue(BalloonIconProperty); }
            set { SetValue(BalloonIconProperty, value); }
        }

        public static readonly DependencyProperty BalloonIconProperty = DependencyProperty.Register(nameof(BalloonIcon), typeof(String), typeof(ToasterUpdatesReady), new FrameworkPropertyMetadata(""));

        public ToasterUpdatesReady()
        {
            InitializeComponent();

            if (Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft)
            {
                FlowDirection = FlowDirection.RightToLeft;
            }

            // OnBalloonClosing is called when the parent tray icon closes this balloon.
            SysTrayIcon.AddBalloonClosingHandler(this, OnBalloonClosing);
            BalloonTitle = App.AppInfo.Name;

            // The reboot flags are checked first, so when a reboot is pending and updates were
            // also applied, a click opens the restart view rather than the report.
            if (App.Current.SystemRebootScheduled || App.Current.UpdatesAppliedRequiresReboot || App.Current.BiosUpdatesRequiresReboot)
            {
                MouseDown += LaunchRestartUI;
            }
            else if (App.Current.UpdatesApplied)
            {
                MouseDown += LaunchUpdatesAppliedUI;
            }
        }

        private void OnBalloonClosing(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            isClosing = true;
        }

        private void AlmostAnywhere_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ToasterClicked();
        }

        /// <summary>
        /// Click event handler for the "Remind me later" button. Closes the toast and shuts the client down.
        /// </summary>
        private void RemindLater(object sender, RoutedEventArgs e)
        {
            // Close the "Toast" popup.
            ((Popup)Parent).IsOpen = false;

            // Close the balloon
            SysTrayIcon.GetParentTaskbarIcon(this).CloseBalloon();

            string clientAppName = App.IsCyberel ? "Cyberel Update Client" : "PrisaRix Client";
            // The button's displayed text goes into the log, so the entry matches the label the
            // user saw.
            _logger.Info($"Closing {clientAppName} because {RemindlaterButtonText.Text} was selected in toast.");

            // Gracefully shut down the application.
            App.Current.Dispatcher.Invoke(App.Current.Shutdown);
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // A balloon already closing is left to finish.
            if (isClosing)
            {
                return;
            }

            // Hovering restarts the close timer, so the toast stays up while the pointer is over
            // it.
            SysTrayIcon.GetParentTaskbarIcon(this).ResetBalloonCloseTimer();
        }

        private void OnFadeOutCompleted(object sender, EventArgs e)
        {
            ((Popup)Parent).IsOpen = false;
        }

        /// <summary>
        /// Download, Install or Reboot depending on the state we are in.
        /// </summary>
        private void Install(object sender, RoutedEventArgs e)
        {
            // Close the "Toast" popup.
            ((Popup)Parent).IsOpen = false;
            
            // Order sets precedence: a metered connection alone leads to Download even with
            // nothing new to fetch. Install runs only when neither download flag is set, and
            // restart only when nothing else matched. If no flag matches, no action starts, but
            // the balloon and tray icon are still closed.
            if (App.Current.NewUpdatesToDownload || App.Current.MeteredConnection)
            {
                App.Current.ViewModelLocator.ToastResultViewModel.Download();
            }
            else if (App.Current.NewUpdatesReadyToApply || App.Current.FirstScanAfterOOBE)
            {
                App.Current.ViewModelLocator.ToastResultViewModel.Install();
            }
            else if (App.Current.SystemRebootScheduled || App.Current.UpdatesAppliedRequiresReboot || App.Current.BiosUpdatesRequiresReboot || App.Current.PrescribedUpdatesAppliedRequiresReboot)
            {
                // The restart command is run with a null parameter.
                App.Current.ViewModelLocator.UpdateViewModel.SystemRestartCommand.Execute(null);
            }

            // Close the balloon too.
            SysTrayIcon.GetParentTaskbarIcon(this).CloseBalloon();

            // The icon is closed and the field nulled, as LaunchGUI does.
            App.Current.SystemTrayIcon.Close();
            App.Current.SystemTrayIcon = null;
        }

        private void ShowViewDetails(object sender, RoutedEventArgs e)
        {
            try
            {
                // Close the "Toast" popup.
                ((Popup)Parent).IsOpen = false;                

                // The flag value is appended with no separator after the text.
                _logger.Info("Notification for updates ready to install/download" + App.Current.IsNotification.ToString());

                var updateViewModel = App.Current.ViewModelLocator.UpdateViewModel;

                // State is adjusted only when the main window already exists; otherwise LaunchGUI
                // creates it with the view model's current state.
                if (App.Current.MainWindow is MainWindow)
                {
                    _logger.Info("Main Window  : Not null");
                    
                    // The process state maps to the visual state by enum name. A name with no
                    // match throws, which the catch below logs, and LaunchGUI is then skipped.
                    var  currentVisualState = (GUIVisualState)Enum.Parse(typeof(GUIVisualState), updateViewModel.State.ToString());
                    
                    // Visual states declared before UpdatesAvailable are moved to
                    // USER_NOTIFICATION; later ones are left as they are, so a view that has moved
                    // further is not sent back.
                    if (currentVisualState < GUIVisualState.UpdatesAvailable)
                    {
                        _logger.Info($"Current visual state {currentVisualState.ToString()} is not valid for toast.");
                        updateViewModel.State = GUIUpdateProcessState.USER_NOTIFICATION;
                    }
                    else 
                    {
                        _logger.Info($"Current visual state {currentVisualState.ToString()} is updated state than toast.");
                    }
                    
                }

                LaunchGUI();
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown; by then the popup has already closed.
                _logger.Error($"Exception Occurred.", ex);
            }
        }

        private void LaunchRestartUI(object sender, EventArgs e)
        {
            // One-time attaching and removal of the event handler so that the content can be displayed only once.
            MouseDown -= LaunchRestartUI;
            
            // Close the "Toast" popup.
            ((Popup)Parent).IsOpen = false;            

            // With a main window present, its state is only compared and logged. Without one,
            // state and result are set first, so the window LaunchGUI creates opens on the restart
            // view.
            var updateViewModel = App.Current.ViewModelLocator.UpdateViewModel;
            if (App.Current.MainWindow is MainWindow)
            {
                var currentVisualState = (GUIVisualState)Enum.Parse(typeof(GUIVisualState), updateViewModel.State.ToString());
               
                if (currentVisualState == GUIVisualState.RebootMessage)
                {
                    _logger.Info("GUI already updated.");
                }
            }
            else
            {
                updateViewModel.State = GUIUpdateProcessState.SYSTEM_RESTART;
                // The last argument is true here and false in LaunchUpdatesAppliedUI.
                updateViewModel.UpdateResult = new Extensions.UpdateResult(0, 0, 0, true);
            }

            LaunchGUI();
        }

        private void LaunchUpdatesAppliedUI(object sender, EventArgs e)
        {
            // One time attaching and removal of the event handler so that the content can be displayed only once.
            MouseDown -= LaunchUpdatesAppliedUI;
            
            // Close the "Toast" popup.
            ((Popup)Parent).IsOpen = false;            

            var updateViewModel = App.Current.ViewModelLocator.UpdateViewModel;
            if (App.Current.MainWindow is MainWindow)
            {
                var currentVisualState = (GUIVisualState)Enum.Parse(typeof(GUIVisualState), updateViewModel.State.ToString());

                if (currentVisualState == GUIVisualState.UpdateReport)
                {
                    _logger.Info("GUI already updated.");
                }
            }
            else
            {
                // Prepares the report view for the window that LaunchGUI is about to create.
                updateViewModel.State = GUIUpdateProcessState.UPDATE_REPORT;
                updateViewModel.UpdateResult = new Extensions.UpdateResult(0, 0, 0, false);
            }

            LaunchGUI();
        }

        private void LaunchGUI()
        {
            // A new window, preceded by the splash, is made only when App.MainWindow is not
            // already a MainWindow; otherwise the existing one is reused.
            if (!(App.Current.MainWindow is MainWindow))
            {
                App.Current.DisplaySplash();
                App.Current.MainWindow = new Torritix.DU.MainWindow();
            }

            App.Current.MainWindow.WindowState = WindowState.Normal;
            // Topmost puts the window in front; MainWindow clears it again when the mouse leaves.
            App.Current.MainWindow.Topmost = true;
            App.Current.MainWindow.Activate();
            App.Current.MainWindow.Show();
            // Show comes before this call because WindowInteropHelper only has a native handle
            // once the window has been shown.
            WinApi.SetForegroundWindow(new WindowInteropHelper(App.Current.MainWindow).Handle);

            // After this, the app runs with no tray icon and SystemTrayIcon is null.
            App.Current.SystemTrayIcon.CloseBalloon();
            App.Current.SystemTrayIcon.Close();
            App.Current.SystemTrayIcon = null;
        }
    }
}
