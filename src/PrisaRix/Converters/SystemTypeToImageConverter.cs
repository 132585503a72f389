using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Torritix.GUI.Core.Constants;

namespace Torritix.DU.Converters
{
    /// <summary>
    /// Custom converter to convert from the System Model System Type to a BitmapImage.
    /// </summary>
    [ValueConversion(typeof(SystemType), typeof(BitmapImage))]
    public class SystemTypeToImageConverter : IValueConverter
    {
        /// <summary>
        /// Converts a system type to an image.
        /// </summary>
        /// <param name="value">The System Type source data being passed to the target.</param>
        /// <param name="targetType">The type of the binding target property{e.g. Image Control}.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>An image for the given system (Torritix or Cyberel).</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BitmapImage result = null;
            try
            {
                // Unboxing throws for null or for any value that is not a SystemType. The catch
                // below turns that into the fallback image.
                SystemType systemType = (SystemType)value;
                string brandedResource = string.Empty;

                switch (systemType)
                {
                    // Desktop, AllOne and Tower share the desktop artwork. Every other value,
                    // including ones not listed, gets the laptop artwork.
                    case SystemType.Desktop:
                    case SystemType.AllOne:
                    case SystemType.Tower:
                        brandedResource = App.IsCyberel ? "ImageCyberelDesktop" : "ImageTorritixDesktop";
                        break;
                    case SystemType.Laptop:
                    case SystemType.Notebook:
                    default:
                        brandedResource = App.IsCyberel ? "ImageCyberelLaptop" : "ImageTorritixLaptop";
                        break;
                }

                // FindResource throws when the key is missing. That also lands in the catch block.
                result = Application.Current.FindResource(brandedResource) as BitmapImage;
            }
            catch (Exception)
            {
                // TryFindResource returns null rather than throwing, so a missing fallback makes
                // the converter return null. The fallback always uses Torritix branding, whatever
                // App.IsCyberel is.
                result = Application.Current.TryFindResource("ImageTorritixLaptop") as BitmapImage;
            }

            return result;
        }

        /// <remarks>Not supported.</remarks>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
