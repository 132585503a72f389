// Stand-in for the GUI.Core window helpers: designer detection and the user32 call.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;

namespace Torritix.GUI.Core.Windows
{
    /// <summary>
    /// Tells whether the code runs in a XAML designer.
    /// </summary>
    public static class DesignerMode
    {
        /// <summary>
        /// True inside a XAML designer.
        /// </summary>
        public static bool IsEnabled
        {
            get { return DesignerProperties.GetIsInDesignMode(new DependencyObject()); }
        }
    }
}

namespace Torritix.GUI.Core.Interop
{
    /// <summary>
    /// Calls into user32.
    /// </summary>
    public static class WinApi
    {
        /// <summary>
        /// Brings the window to the foreground.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
