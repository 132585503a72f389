using Torritix.DU.Extensions;
using System;
using System.Windows;
using System.Windows.Data;

namespace Torritix.DU.Converters
{
    /// <summary>
    /// Converts an update result into a human readable text message.
    /// </summary>
    [ValueConversion(typeof(UpdateResult), typeof(string))]
    public class UpdateResultsToTextConverter : IValueConverter
    {
        /// <summary>
        /// Converts an UpdateResult into a human readable text message.
        /// </summary>
        /// <param name="value">UpdateResult from an update operation.</param>
        /// <param name="targetType">Target is string.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>A human readable test string of the UpdateResult.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string message = string.Empty;
            UpdateResult result = value as UpdateResult;
            if (result != null)
            {
                // Nothing selected and nothing succeeded: a single status message replaces the
                // summary. The reboot text is chosen when a restart is required.
                if (result.Succeeded == 0 && result.Total == 0)
                {
                    if (result.IsRestartRequired)
                    {
                        return (string)Application.Current.FindResource("localSystemRebootMessage");
                    }
                    else
                    {
                        return (string)Application.Current.FindResource("localSystemUpdatesApplied");
                    }
                }

                // When nothing succeeded, the success part is left out, so the text may begin with
                // the reboot notice or a line break.
                if (result.Succeeded != 0)
                {
                    message += string.Format(((string)Application.Current.FindResource("localUpdateResultSuccessFormat")), result.Succeeded, result.Total);
                }

                if (result.IsRestartRequired)
                {
                    // The padding spaces keep the reboot text apart from the success text. The
                    // resource is not cast, so it is formatted through its ToString.
                    message += String.Format(" {0} ", Application.Current.FindResource("localUpdateResultRebootRequired"));
                }

                // AllSuccessful is false whenever Failed is non-zero. Example: total 3, succeeded
                // 2, failed 1 with restart gives the success line, the reboot notice, a newline,
                // then the failure count 1.
                if (!result.AllSuccessful)
                {
                    message += Environment.NewLine;
                    message += string.Format(((string)Application.Current.FindResource("localUpdateResultFailedFormat")), result.Failed);
                }
            }
            return message;
        }

        /// <remarks>Not supported.</remarks>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
