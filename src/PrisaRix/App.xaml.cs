using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using Torritix.App.Core.Configuration;
using Torritix.Asimov.FrameworkCore.RequestHandler;
using Torritix.Asimov.Logger;
using Torritix.Asimov.UpdateClient;
using Torritix.DU.Toast;
using Torritix.DU.TrayElements;
using Torritix.DU.ViewModels;
using Torritix.GUI.Core.TrayElements;

namespace Torritix.DU
{
    /// <summary>
    /// The PrisaRix application. Started with no argument it shows the main window; with a
    /// du.centennial:/... argument it creates or runs a toast; with the name of a notification
    /// flag it shows the tray balloon of that notification.
    /// </summary>
    public partial class App : Application
    {
        private const string ToastScheme = "du.centennial";

        private static readonly ILog _logger = LogManager.GetLogger(typeof(App));

        private static readonly string[] NotificationFlags =
        {
            nameof(NewUpdatesToDownload), nameof(MeteredConnection), nameof(NewUpdatesReadyToApply), nameof(FirstScanAfterOOBE),
            nameof(SystemRebootScheduled), nameof(UpdatesAppliedRequiresReboot), nameof(BiosUpdatesRequiresReboot),
            nameof(PrescribedUpdatesAppliedRequiresReboot), nameof(UpdatesApplied)
        };

        private static readonly Lazy<bool> _universal = new Lazy<bool>(HasPackageIdentity);

        private SysTrayIcon _systemTrayIcon;

        /// <summary>
        /// The running application.
        /// </summary>
        public static new App Current
        {
            get { return (App)Application.Current; }
        }

        /// <summary>
        /// This application as the update service knows it.
        /// </summary>
        public static AppInfo AppInfo { get; } = new AppInfo("PrisaRix");

        /// <summary>
        /// Whether this is the Cyberel-branded client: true when the application's name is Cyberel's.
        /// </summary>
        public static bool IsCyberel
        {
            get { return AppInfo.Name.StartsWith("Cyberel", StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// Whether no user started the application: true when it was started with an argument
        /// (a toast or a notification), until the user acts in its window.
        /// </summary>
        public static bool IsRunningUnattended { get; set; }

        /// <summary>
        /// Whether a toast may be created: not while a main window of PrisaRix is shown, in this process
        /// or in another process of the same program.
        /// </summary>
        public static bool CanCreateToast()
        {
            if (Current.MainWindow is MainWindow && Current.MainWindow.IsVisible)
            {
                return false;
            }

            using (Process current = Process.GetCurrentProcess())
            {
                Process[] others = Process.GetProcessesByName(current.ProcessName);
                try
                {
                    return !others.Any(other => other.Id != current.Id && other.MainWindowHandle != IntPtr.Zero);
                }
                finally
                {
                    Array.ForEach(others, other => other.Dispose());
                }
            }
        }

        /// <summary>
        /// The view models.
        /// </summary>
        public ViewModelLocator ViewModelLocator
        {
            get { return (ViewModelLocator)FindResource("ViewModelLocator"); }
        }

        /// <summary>
        /// Whether a toast command may leave the main window open.
        /// </summary>
        public bool CanShowMainWindow { get; set; } = true;

        /// <summary>
        /// Whether the application was started for a notification.
        /// </summary>
        public bool IsNotification { get; private set; }

        /// <summary>
        /// Whether the process runs with package identity.
        /// </summary>
        public bool Universal
        {
            get { return _universal.Value; }
        }

        /// <summary>
        /// The updates last found.
        /// </summary>
        public List<UpdateComponentViewModel> AvailableUpdates { get; set; }

        /// <summary>
        /// The icon in the notification area while a notification is shown; the application
        /// ends when it is removed and no main window is shown.
        /// </summary>
        public SysTrayIcon SystemTrayIcon
        {
            get
            {
                return _systemTrayIcon;
            }
            set
            {
                _systemTrayIcon = value;
                if (value == null && !(MainWindow is MainWindow && MainWindow.IsVisible))
                {
                    Shutdown();
                }
            }
        }

        /// <summary>New updates can be downloaded.</summary>
        public bool NewUpdatesToDownload { get; private set; }

        /// <summary>New updates can be downloaded over a metered connection.</summary>
        public bool MeteredConnection { get; private set; }

        /// <summary>Downloaded updates are ready to apply.</summary>
        public bool NewUpdatesReadyToApply { get; private set; }

        /// <summary>The first scan after the out-of-box experience found updates.</summary>
        public bool FirstScanAfterOOBE { get; private set; }

        /// <summary>A system restart is scheduled.</summary>
        public bool SystemRebootScheduled { get; private set; }

        /// <summary>Applied updates need a restart.</summary>
        public bool UpdatesAppliedRequiresReboot { get; private set; }

        /// <summary>An applied BIOS update needs a restart.</summary>
        public bool BiosUpdatesRequiresReboot { get; private set; }

        /// <summary>Applied prescribed updates need a restart.</summary>
        public bool PrescribedUpdatesAppliedRequiresReboot { get; private set; }

        /// <summary>Updates were applied.</summary>
        public bool UpdatesApplied { get; private set; }

        /// <summary>
        /// Shows the splash screen until the main window appears.
        /// </summary>
        public void DisplaySplash()
        {
            new SplashScreen("PrisaRix/Resources/Images/Blank.png").Show(true);
        }

        /// <summary>
        /// Starts the application the way its argument asks.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            string argument = e.Args.FirstOrDefault();
            IsRunningUnattended = argument != null;
            _logger.Info("Starting with argument: " + argument);

            string flag = NotificationFlags.FirstOrDefault(name => string.Equals(name, argument, StringComparison.OrdinalIgnoreCase));
            if (flag != null)
            {
                ShowNotification(flag);
            }
            else if (argument != null && argument.StartsWith(ToastScheme + ":", StringComparison.OrdinalIgnoreCase))
            {
                RunToastPath(new Uri(argument));
            }
            else
            {
                ViewModelLocator.MainViewModel.MainWindowState = ((WindowState)DUCfg.DefaultWindowState).ToString();
                ShowMainWindow();
            }
        }

        private void ShowMainWindow()
        {
            if (!(MainWindow is MainWindow))
            {
                MainWindow = new Torritix.DU.MainWindow();
            }
            MainWindow.Show();
        }

        private void RunToastPath(Uri uri)
        {
            IUriPathHandler handler = new ToastPathHandlerFactory().GetUriPathHandler(uri.Scheme);
            object result = handler.HandlePath(uri.AbsolutePath);

            // A command that does its work returns true; one that shows the client returns false.
            if (CanShowMainWindow && false.Equals(result))
            {
                ShowMainWindow();
            }
            else if (!(MainWindow is MainWindow && MainWindow.IsVisible))
            {
                Shutdown();
            }
        }

        private void ShowNotification(string flag)
        {
            GetType().GetProperty(flag).SetValue(this, true);
            IsNotification = true;

            SystemTrayIcon = new SysTrayIcon { Icon = System.Drawing.SystemIcons.Application, ToolTipText = AppInfo.Name };
            SystemTrayIcon.ForceCreate(false);
            SystemTrayIcon.ShowCustomBalloon(new ToasterUpdatesReady { Message = (string)FindResource("localTray" + flag) }, PopupAnimation.Slide, null);
        }

        private static bool HasPackageIdentity()
        {
            try
            {
                return global::Windows.ApplicationModel.Package.Current != null;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }
    }
}
