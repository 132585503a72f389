// Stand-in for the GUI.Core tray icon: the TaskbarIcon of H.NotifyIcon.Wpf.
using H.NotifyIcon;

namespace Torritix.GUI.Core.TrayElements
{
    /// <summary>
    /// The client's icon in the notification area, which shows the custom balloons.
    /// </summary>
    public class SysTrayIcon : TaskbarIcon
    {
        /// <summary>
        /// Removes the icon from the notification area.
        /// </summary>
        public void Close()
        {
            Dispose();
        }
    }
}
