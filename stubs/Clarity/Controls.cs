// Stand-in for the Clarity controls: plain WPF controls under the names the XAML uses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Torritix.Clarity.Controls
{
    /// <summary>
    /// A window that can be shaded (dimmed and disabled) while a dialog is open over it.
    /// </summary>
    public class Torritix_Window : Window
    {
        /// <summary>
        /// Identifies the window in the application's window stack.
        /// </summary>
        public string WindowStackId { get; set; }

        /// <summary>
        /// Dims and disables the window.
        /// </summary>
        public void ShadeDown()
        {
            IsEnabled = false;
            Opacity = 0.5;
        }

        /// <summary>
        /// Restores the window after ShadeDown.
        /// </summary>
        public void ShadeUp()
        {
            Opacity = 1;
            IsEnabled = true;
        }
    }

    /// <summary>
    /// The header of a window: shows the window's title.
    /// </summary>
    public class Torritix_WindowHeader : TextBlock
    {
        /// <summary>
        /// Creates the header; it binds to its window's title once loaded.
        /// </summary>
        public Torritix_WindowHeader()
        {
            Loaded += (sender, e) => SetBinding(TextProperty, new Binding(nameof(Window.Title)) { Source = Window.GetWindow(this) });
        }
    }

    /// <summary>
    /// Button of the Clarity look.
    /// </summary>
    public class Torritix_Button : Button
    {
    }

    /// <summary>
    /// Check box of the Clarity look.
    /// </summary>
    public class Torritix_CheckBox : CheckBox
    {
    }

    /// <summary>
    /// List view of the Clarity look.
    /// </summary>
    public class Torritix_ListView : ListView
    {
    }

    /// <summary>
    /// Text box of the Clarity look.
    /// </summary>
    public class Torritix_TextBox : TextBox
    {
    }

    /// <summary>
    /// Progress bar of the Clarity look.
    /// </summary>
    public class Torritix_ProgressBar : ProgressBar
    {
    }

    /// <summary>
    /// Text block that wraps its text to the space it is given.
    /// </summary>
    public class SizeResponsiveTextBlock : TextBlock
    {
        /// <summary>
        /// Creates the text block with wrapping on.
        /// </summary>
        public SizeResponsiveTextBlock()
        {
            TextWrapping = TextWrapping.Wrap;
        }
    }

    /// <summary>
    /// Message box of the Clarity look.
    /// </summary>
    public static class Torritix_MessageBox
    {
        /// <summary>
        /// Shows a message box and returns the button the user chose.
        /// </summary>
        public static MessageBoxResult Show(string message, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, bool rightToLeft)
        {
            return MessageBox.Show(message, caption, button, icon, defaultResult, rightToLeft ? MessageBoxOptions.RtlReading : MessageBoxOptions.None);
        }
    }
}
