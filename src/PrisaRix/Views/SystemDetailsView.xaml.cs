using System.Threading;

namespace Torritix.DU.Views
{
    /// <summary>
    /// User interaction logic for SystemDetailsView.xaml
    /// </summary>
    public partial class SystemDetailsView
    {
        public SystemDetailsView()
        {
            InitializeComponent();

            // Only these named elements are mirrored for right-to-left cultures, not the whole
            // window.
            if (Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft)
            {
                header.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                list.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                inventory_warning.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                progress.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
        }

        private void Torritix_Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }
        
        /// <summary>
        /// This runs on every binding update of the list, so the template is reapplied each time
        /// its data changes.
        /// </summary>
        private void list_TargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            // If there are no items in the list. We don't need to display the heading of the List view.
            list.OnApplyTemplate();
        }
    }
}
