// Stand-in for the GUI.Core toasts: Windows toasts whose buttons run du.centennial:/Execute/<toast>/<command>.
using System;
using Microsoft.Toolkit.Uwp.Notifications;

namespace Torritix.GUI.Core.Toast
{
    /// <summary>
    /// A Windows toast whose buttons activate the client through the du.centennial scheme.
    /// </summary>
    public abstract class CentennialToast
    {
        private readonly ToastContentBuilder _builder = new ToastContentBuilder();
        private readonly string _toastName;

        /// <summary>
        /// Starts a toast of the given name with its title and message.
        /// </summary>
        protected CentennialToast(string toastName, string appName, string message)
        {
            _toastName = toastName;
            _builder.AddText(appName).AddText(message);
        }

        /// <summary>
        /// Adds a button that runs the command of this toast.
        /// </summary>
        protected void AddButton(string content, string commandId)
        {
            _builder.AddButton(new ToastButton()
                .SetContent(content)
                .SetProtocolActivation(new Uri("du.centennial:/Execute/" + _toastName + "/" + commandId)));
        }

        /// <summary>
        /// Shows the toast.
        /// </summary>
        public void Show()
        {
            _builder.Show();
        }
    }

    /// <summary>Updates are ready to download.</summary>
    public class DownloadReadyToast : CentennialToast
    {
        /// <summary>Creates the toast for the number of updates.</summary>
        public DownloadReadyToast(string appName, int updateCount)
            : base("DownloadReady", appName, updateCount + " updates are available for your system.")
        {
            AddButton("Download", "Download");
            AddButton("View details", "ViewDetail");
        }
    }

    /// <summary>Updates are ready to install.</summary>
    public class InstallReadyToast : CentennialToast
    {
        /// <summary>Creates the toast for the number of updates.</summary>
        public InstallReadyToast(string appName, int updateCount)
            : base("InstallReady", appName, updateCount + " updates are ready to install.")
        {
            AddButton("Install", "Install");
            AddButton("View details", "ViewDetail");
        }
    }

    /// <summary>A restart is needed to finish the updates.</summary>
    public class RebootRequiredToast : CentennialToast
    {
        /// <summary>Creates the toast.</summary>
        public RebootRequiredToast(string appName)
            : base("RebootRequired", appName, "Restart your system to finish installing the updates.")
        {
            AddButton("Restart", "Restart");
            AddButton("View details", "ShowGUIRestart");
        }
    }

    /// <summary>The updates were applied.</summary>
    public class UpdatesAppliedToast : CentennialToast
    {
        /// <summary>Creates the toast.</summary>
        public UpdatesAppliedToast(string appName)
            : base("UpdatesApplied", appName, "Your system has been updated.")
        {
            AddButton("View details", "ShowUpdatesAppliedGUI");
            AddButton("OK", "OK");
        }
    }

    /// <summary>The system restarts at the given time to finish prescribed updates.</summary>
    public class PrescribedUpdateScheduledSystemRebootToast : CentennialToast
    {
        /// <summary>Creates the toast for the restart time.</summary>
        public PrescribedUpdateScheduledSystemRebootToast(string appName, DateTime rebootTime)
            : base("PrescribedUpdateScheduledSystemReboot", appName, "Your system will restart at " + rebootTime.ToString("t") + " to finish installing the updates.")
        {
            AddButton("Restart now", "Restart");
            AddButton("OK", "OK");
        }
    }
}
