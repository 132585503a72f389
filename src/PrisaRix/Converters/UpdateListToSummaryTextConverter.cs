using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Torritix.DU.ViewModels;
using Torritix.GUI.Core.Constants;
using Torritix.GUI.Core.Converters;

namespace Torritix.DU.Converters
{
    /// <summary>
    /// Converts a list of UpdateViewModel into a human readable message that provides the total number of updates selected.
    /// </summary>
    [ValueConversion(typeof(List<UpdateComponentViewModel>), typeof(string))]
    public class UpdateListToSummaryTextConverter : IValueConverter
    {
        /// <summary>
        /// Get the total combined size of all updates.
        /// </summary>
        /// <param name="updates">List of updates to process.</param>
        /// <returns>An Int64 value representing the combined download size.</returns>
        private Int64 GetSize(List<UpdateComponentViewModel> updates)
        {
            // An empty list sums to 0. Enumerable.Sum uses checked arithmetic, so an overflowing
            // total throws OverflowException instead of wrapping.
            return updates.Sum(update => update.Info.DownloadSize);
        }

        /// <summary>
        /// Get all selected updates.
        /// </summary>
        /// <param name="updates">List of updates to process.</param>
        /// <returns>List of selected updates.</returns>
        private List<UpdateComponentViewModel> GetSelected(List<UpdateComponentViewModel> updates)
        {
            // FindAll returns a new list in source order. Selection state is read once per
            // conversion.
            return updates.FindAll(update => update.IsSelected == true);
        }

        /// <summary>
        /// Gets the total number of updates.
        /// </summary>
        /// <param name="updates">List of updates to process.</param>
        /// <returns>The total updates in the collection.</returns>
        private int GetTotal(List<UpdateComponentViewModel> updates)
        {
            // Counts every update, selected or not. This is the "of total" figure in every
            // message.
            return updates.Count();
        }

        /// <summary>
        /// Converts from a list of updates into descriptive text containing the number of updates.
        /// </summary>
        /// <param name="value">List of updates as UpdateComponentViewModel.</param>
        /// <param name="targetType">The target type that will be displayed in the UI.</param>
        /// <param name="parameter">Urgency type of the updates, if any.</param>
        /// <param name="culture">The culture that is currently in use.</param>
        /// <returns>A string indicating the update name and the number of updates.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The as-cast accepts only List<UpdateComponentViewModel> or a subclass. Any other
            // collection type, or null, gives empty text.
            string itemsSelectedText = string.Empty;
            List<UpdateComponentViewModel> updates = value as List<UpdateComponentViewModel>;
            if (updates != null)
            {
                // The parameter must be a boxed ComponentUrgencyType. A plain string such as a
                // XAML ConverterParameter literal fails this test and gets the generic "Selected"
                // messages.
                if (parameter is ComponentUrgencyType)
                {
                    int total = GetTotal(updates);
                    List<UpdateComponentViewModel> selected = GetSelected(updates);
                    int count = selected.Count;
                    // An urgency value with no case below leaves the text empty.
                    switch ((ComponentUrgencyType)parameter)
                    {
                        case ComponentUrgencyType.Critical:
                            // Each Format1 resource takes {0} = selected count, {1} = total, {2} =
                            // formatted size. Format2 takes only count and total and is used when
                            // nothing is selected. Example: 2 of 5 selected with sizes 1000 and
                            // 500 gives (2, 5, size formatted from "1500").
                            if (count > 0)
                            {
                                Int64 selectedSizes = GetSize(selected);
                                // The byte total is passed to ByteSizeConverter as decimal text.
                                // Its result is cast to string, so a non-string result throws
                                // InvalidCastException.
                                string formatedSize = (string)_bytes.Convert(selectedSizes.ToString(), typeof(string), null, culture);
                                itemsSelectedText = string.Format(((string)Application.Current.FindResource("localCriticalUpdatesFormat1")), count, total, formatedSize);
                            }
                            else
                            {
                                itemsSelectedText = string.Format(((string)Application.Current.FindResource("localCriticalUpdatesFormat2")), count, total);
                            }
                            break;
                        case ComponentUrgencyType.Security:
                            if (count > 0)
                            {
                                Int64 selectedSizes = GetSize(selected);
                                string formatedSize = (string)_bytes.Convert(selectedSizes.ToString(), typeof(string), null, culture);
                                itemsSelectedText = string.Format(((string)Application.Current.FindResource("localSecurityUpdatesFormat1")),
                                                                  count, total, formatedSize);
                            }
                            else
                            {
                                itemsSelectedText = string.Format(((string)Application.Current.FindResource("localSecurityUpdatesFormat2")), count, total);
                            }
                            break;

                        case ComponentUrgencyType.Recommended:
                            if (count > 0)
                            {
                                Int64 selectedSizes = GetSize(selected);
                                string formatedSize = (string)_bytes.Convert(selectedSizes.ToString(), typeof(string), null, culture);
                                itemsSelectedText = string.Format(((string)Application.Current.FindResource("localRecommendedUpdatesFormat1")),
                                                              count, total, formatedSize);
                            }
                            else
                            {
                                itemsSelectedText = string.Format(((string)Application.Current.FindResource("localRecommendedUpdatesFormat2")), count, total);
                            }
                            break;
                        case ComponentUrgencyType.Optional:
                            if (count > 0)
                            {
                                Int64 selectedSizes = GetSize(selected);
                                string formatedSize = (string)_bytes.Convert(selectedSizes.ToString(), typeof(string), null, culture);
                                itemsSelectedText = string.Format(((string)Application.Current.FindResource("localOptionalUpdatesFormat1")), count, total, formatedSize);
                            }
                            else
                            {
                                itemsSelectedText = string.Format(((string)Application.Current.FindResource("localOptionalUpdatesFormat2")), count, total);
                            }
                            break;
                    }
                }
                else
                {
                    // With no urgency parameter, the generic resources use the same argument
                    // layout as the urgency-specific ones.
                    int total = GetTotal(updates);
                    List<UpdateComponentViewModel> selected = GetSelected(updates);
                    int count = selected.Count;
                    if (count > 0)
                    {
                        Int64 selectedSizes = GetSize(selected);
                        string formatedSize = (string)_bytes.Convert(selectedSizes.ToString(), typeof(string), null, culture);
                        itemsSelectedText = string.Format(((string)Application.Current.FindResource("localSelectedUpdatesFormat1")), count, total, formatedSize);
                    }
                    else
                    {
                        itemsSelectedText = string.Format(((string)Application.Current.FindResource("localSelectedUpdatesFormat2")), count, total);
                    }
                }
            }
            return itemsSelectedText;
        }

        /// <remarks>Not supported.</remarks>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This converter is used to convert the APP DownloadSize to an Human readable size.
        /// </summary>
        ByteSizeConverter _bytes = new ByteSizeConverter();
    }
}
