using System;
using System.Windows.Controls;
using Torritix.Asimov.Logger;
using Torritix.GUI.Core.Windows;

namespace Torritix.DU.Views
{
    /// <summary>
    /// Interaction logic for UpdateView.xaml
    /// </summary>
    public partial class UpdateView : UserControl
    {
        private readonly ILog _logger;
        private bool _isLoaded;

        public UpdateView()
        {
            if (!DesignerMode.IsEnabled)
            {
                _logger = LogManager.GetLogger(typeof(UpdateView));
            }

            InitializeComponent();

            if (System.Threading.Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft)
            {
                heading.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                warnings.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                selected.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                NoUpdatesMessageText.FlowDirection = System.Windows.FlowDirection.RightToLeft;

                WelcomeNoteText.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                DriverUpdateText.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                DriverUpdateNoteText.FlowDirection = System.Windows.FlowDirection.RightToLeft;

                maintenance_results.FlowDirection = System.Windows.FlowDirection.RightToLeft;

                progress.FlowDirection = System.Windows.FlowDirection.RightToLeft;

                suspendbitlocker.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                autorestart_option.FlowDirection = System.Windows.FlowDirection.RightToLeft;

                // buttons always Left to Right
                ButtonsGrid.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }

            // loaded event used to enable us to call initialize on the VM after the UIs controls are loaded
            Loaded += UpdateView_Loaded;
        }

        private void UpdateView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                e.Handled = true;

                if (_isLoaded)
                {
                    return;
                }
                _isLoaded = true;

                App.Current.ViewModelLocator.UpdateViewModel.Initialize();

                _logger.Info("UpdateView Loaded");
            }
            catch (Exception exception)
            {
                _logger.Error("Exception Occurred.", exception);
            }
        }

    }
}
