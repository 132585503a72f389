/*
 * Turns a list of update view models into a list of their info names for WPF binding, and only
 * converts one way.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using Torritix.DU.ViewModels;

namespace Torritix.DU.Converters
{
    /// <summary>
    /// Converts a list of updates into the list of their names.
    /// </summary>
    [ValueConversion(typeof(List<UpdateComponentViewModel>), typeof(string))]
    class DisplayUpdateName : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value or a value of any other type becomes null here, so the converter then
            // returns an empty list rather than null.
            List<UpdateComponentViewModel> list = value as List<UpdateComponentViewModel>;
            List<string> dispaynames = new List<string>(); 
            if (list != null && list.Count > 0)
            {
                foreach (var item in list)
                {
                    dispaynames.Add(item.Info.Name);
                }
            }
            return dispaynames;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back is not supported, so a two-way binding through this converter
            // throws.
            throw new NotImplementedException();
        }
    }
}
