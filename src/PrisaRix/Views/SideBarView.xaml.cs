/*
 * Builds the sidebar, mirrors its last-info element for right-to-left cultures and opens three
 * modal dialogs from its buttons. Each click handler catches and logs its own exceptions, so a
 * failing dialog does not escape the click.
 */
using Torritix.Asimov.Logger;
using Torritix.DU.ViewModels;
using Torritix.GUI.Core.Windows;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Torritix.DU.Views
{
    /// <summary>
    /// User interaction logic for SideBarView.xaml
    /// </summary>
    public partial class SideBarView : UserControl
    {
        private readonly ILog _logger;
        public SideBarView()
        {            
            // Outside the designer a logger is created; inside it the field stays null.
            if (!DesignerMode.IsEnabled)
            {
                _logger = LogManager.GetLogger(typeof(SideBarView));
            }

            InitializeComponent();

            if (Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft)
            {
                lastinfo.FlowDirection = FlowDirection.RightToLeft;
            }
        }

        private void btnSystemInformation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A button click clears App.IsRunningUnattended before the dialog opens.
                App.IsRunningUnattended = false;

                // A new inventory load starts only if none is running; the dialog opens either
                // way.
                if (!App.Current.ViewModelLocator.SystemDetailsViewModel.IsLoading)
                {
                    App.Current.ViewModelLocator.SystemDetailsViewModel.GetInventoryData();
                }
                // ShowDialog blocks until the details window is closed.
                new SystemDetailsView().ShowDialog();
            }
            catch (Exception ex)
            {
                _logger.Error("Exception Occurred.", ex);
            }
            
        }
        
        private void btnThirdPartyLicenses_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                new ThirdPartyLicensesView().ShowDialog();
            }
            catch (Exception ex)
            {
                _logger.Error("Exception Occurred.", ex);
            }
        }

        private void btnUpdateHistory_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The cast throws if the locator returns another view model type; the catch below
                // logs that and no dialog opens.
                new UpdateHistoryView { DataContext = ((SideBarViewModel)App.Current.ViewModelLocator.SideBarViewModel).GetHistory() }.ShowDialog();
            }
            catch (Exception ex)
            {
                _logger.Error("Exception Occurred.", ex);
            }
        }
    }
}
