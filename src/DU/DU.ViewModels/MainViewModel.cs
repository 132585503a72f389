/*
 * Backs the main window with a read-only version label built from the running assembly, a bindable
 * window-state string, and one error-handling routine. ApplicationError looks up localized text by
 * error type, may show an error box over the main window, logs any exception raised while doing
 * so, and for fatal errors shuts the application down afterwards.
 */
using System;
using System.Reflection;
using System.Windows;
using Torritix.Asimov.Logger;
using Torritix.Clarity.Controls;
using Torritix.Clarity.MVVM;
using Torritix.DU.ViewModels.Interface;
using Torritix.GUI.Core.Constants;

namespace Torritix.DU.ViewModels
{
    /// <summary>
    /// Main view model
    /// </summary>
    public class MainViewModel : ViewModel, IMainViewModel
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(MainViewModel));

        /// <summary>
        /// Holds the window state as text, starting as "Normal", so a binding can read and write it
        /// as a string.
        /// </summary>
        private string _windowState = WindowState.Normal.ToString();

        public MainViewModel()
        {
            
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>
        /// The version string.
        /// </value>
        public string Version
        {
            get
            {
                Version ver = Assembly.GetExecutingAssembly().GetName().Version;
                return string.Format("v {0}.{1}.{2}", ver.Major.ToString(), ver.Minor.ToString(), ver.Build.ToString());
            }
        }

        public string MainWindowState
        {
            get { return _windowState; }
            set
            {
                // The literal name passed here identifies the changed property and has to be kept
                // in step with the property's name if it is renamed.
                SetProperty(ref _windowState, value, "MainWindowState");
            }
        }

        /// <summary>
        /// Respond to the application error
        /// </summary>
        /// <param name="type">error type</param>
        /// <param name="alert">whether to show an alert</param>
        public void ApplicationError(ApplicationErrorType type = ApplicationErrorType.Actionable, bool alert = true)
        {
            try
            {
                string message = (string)(Application.Current.FindResource(type == ApplicationErrorType.Fatal ? "localLogApplicationFatalError" : "localLogApplicationError"));

                // A fatal error always shows the box, even when alert is false, but nothing is
                // shown while no main window exists.
                if (alert || type == ApplicationErrorType.Fatal)
                {
                    if (Application.Current.MainWindow != null)
                    {
                        string caption = (string)Application.Current.FindResource(type == ApplicationErrorType.Fatal ? "localFatalApplicationError" : "localApplicationActionError");

                        Torritix_MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, false);
                    }
                }
            }
            catch (Exception exception)
            {
                _logger.Error("Application Error exception", exception);
            }
            finally
            {
                // Runs even when the resource lookup or the message box threw, so a fatal error
                // still ends the process with exit code 2.
                if (type == ApplicationErrorType.Fatal)
                {
                    try
                    {
                        Application.Current.Shutdown(2);
                    }
                    catch (Exception exception)
                    {
                        _logger.Error("Application Error exception", exception);
                    }
                }
            }
        }
    }
}
