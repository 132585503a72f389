using System.Threading;
using System.Windows;

namespace Torritix.DU.Views
{
    /// <summary>
    /// User interaction logic for UpdateHistoryView.xaml: lists the update history given as DataContext.
    /// </summary>
    public partial class UpdateHistoryView
    {
        public UpdateHistoryView()
        {
            InitializeComponent();

            if (Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft)
            {
                header.FlowDirection = FlowDirection.RightToLeft;
                list.FlowDirection = FlowDirection.RightToLeft;
            }
        }

        private void Torritix_Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
