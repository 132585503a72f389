using System;
using System.Windows;
using System.Windows.Data;
using Torritix.DU.ViewModels;

namespace Torritix.DU.Converters
{
    /// <summary>
    /// This converter converts from a UpdateComponent to a prereq info message.
    /// </summary>
    [ValueConversion(typeof(UpdateComponentViewModel), typeof(string))]
    public class UpdateComponentToPrereqInfoString : IValueConverter
    {
        /// <summary>
        /// Converts the fact that an update is a prereq into a human readable format.
        /// </summary>
        /// <param name="value">Update as UpdateViewModel.</param>
        /// <param name="targetType">string.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>The prereq info message as a string.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An empty string is returned for null, for a value of another type, or for an update
            // that is not a prerequisite.
            string messageFormat = string.Empty;
            UpdateComponentViewModel update = value as UpdateComponentViewModel;
            if (update != null && update.IsPrerequisite)
            {
                // Format arguments: {0} is the version of the update this one is a prerequisite
                // for, {1} is this update's own version. PrerequisiteFor must be non-null whenever
                // IsPrerequisite is true. FindResource throws if the key is absent.
                messageFormat = string.Format(((string)App.Current.FindResource("localPrereqInfoFormat")),
                                              update.Info.PrerequisiteFor.DisplayVersion,
                                              update.Info.DisplayVersion);
            }
            return messageFormat;
        }

        /// <remarks>Not supported.</remarks>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
