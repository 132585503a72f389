// Stand-in for the Clarity MVVM view model base class.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace Torritix.Clarity.MVVM
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged when a property's value changes, and has WPF
    /// query the commands' enabled state again.
    /// </summary>
    public class ViewModel : INotifyPropertyChanged
    {
        // Whether WPF runs in this process; without it (a test host) there are no commands to query.
        private static readonly bool _isWpfLoaded = AppDomain.CurrentDomain.GetAssemblies().Any(assembly => assembly.GetName().Name == "PresentationFramework");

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
            if (_isWpfLoaded)
            {
                RequeryCommands();
            }
            return true;
        }

        /// <summary>
        /// Has WPF query the commands again on the application's dispatcher, since CommandManager is per thread
        /// and properties also change on worker threads.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RequeryCommands()
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(CommandManager.InvalidateRequerySuggested));
        }
    }
}
