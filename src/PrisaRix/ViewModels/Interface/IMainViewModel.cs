using System.ComponentModel;
using Torritix.GUI.Core.Constants;

namespace Torritix.DU.ViewModels.Interface
{
    /// <summary>
    /// Contract for the main window's view model. Changes reach bindings through
    /// INotifyPropertyChanged.
    /// </summary>
    public interface IMainViewModel : IViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Returns the Application Version.
        /// </summary>
        string Version
        {
            get;
        }

        /// <summary>
        /// Minimize, Maximize, or Restore the main window.
        /// </summary>
        string MainWindowState
        {
            get;
            set;
        }
        
        /// <summary>
        /// A call with no arguments passes ApplicationErrorType.None with alert set to true.
        /// </summary>
        void ApplicationError(ApplicationErrorType type = ApplicationErrorType.None, bool alert = true);
    }
}
