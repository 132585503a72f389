/*
 * Sets up the application's main window: outside the designer it gets a logger, then it loads the
 * XAML, tags itself with a window stack id, stores itself in a static field and hooks mouse leave.
 * When the pointer leaves, the handler focuses the window and clears Topmost, which LaunchGUI in
 * the toast sets when it raises this window.
 */
using Torritix.Asimov.Logger;
using Torritix.DU.ViewModels;
using Torritix.GUI.Core.Constants;
using Torritix.GUI.Core.Windows;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace Torritix.DU
{
    /// <summary>
    /// User interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        private readonly ILog _logger;
        /// <summary>
        /// Each construction overwrites this, so it holds the most recently built window.
        /// </summary>
        private static MainWindow _instance;

        public MainWindow()
        {
            try
            {
                if (!DesignerMode.IsEnabled)
                {
                    _logger = LogManager.GetLogger(typeof(MainWindow));
                }

                InitializeComponent();
                WindowStackId = "MainWindow";
                _instance = this;

                MouseLeave += new MouseEventHandler(MainWindowMouseLeft);
            }
            catch (Exception ex)
            {
                _logger.Error("Error Occurred.", ex);
                // A bare throw keeps the original stack trace, so the caller still sees the
                // construction failure after it is logged.
                throw;
            }
        }

        private void MainWindowMouseLeft(object sender, EventArgs e)
        {
            _logger.Info("Event handler mouse left");
            Focusable = true;
            Focus();
            // Once the user moves away, the window stops staying above other windows.
            Topmost = false; 
        }
    }
}
