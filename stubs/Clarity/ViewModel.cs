// Stand-in for the Clarity MVVM view model base class.
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Torritix.Clarity.MVVM
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged when a property's value changes.
    /// </summary>
    public class ViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised after a property's value has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value and, when it changed, notifies the calling property.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            return SetProperty(ref field, value, new[] { propertyName });
        }

        /// <summary>
        /// Stores the value and, when it changed, notifies each of the given properties.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, params string[] propertyNames)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            foreach (string name in propertyNames)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
            return true;
        }
    }
}
