/*
 * Shows third-party license text: after loading the XAML it switches the header and content grid
 * to right-to-left when the UI culture reads that way, and its button closes the window.
 */
using System.Threading;
using System.Windows;

namespace Torritix.DU.Views
{
    /// <summary>
    /// User interaction logic for ThirdPartyLicensesView.xaml
    /// </summary>
    public partial class ThirdPartyLicensesView
    {        
        public ThirdPartyLicensesView()
        {
            InitializeComponent();
            
            if (Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft)
            {
                header.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                TPLContentGridText.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
        }        

        private void Torritix_Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
