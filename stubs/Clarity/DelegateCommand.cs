// Stand-in for the Clarity MVVM delegate commands.
using System;
using System.Windows.Input;

namespace Torritix.Clarity.MVVM
{
    /// <summary>
    /// A command that runs an action, enabled by an optional predicate.
    /// </summary>
    public class DelegateCommand : DelegateCommand<object>
    {
        /// <summary>
        /// Creates a command that is always enabled.
        /// </summary>
        public DelegateCommand(Action execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// Creates a command enabled while the predicate answers true.
        /// </summary>
        public DelegateCommand(Action execute, Func<bool> canExecute)
            : base(parameter => execute(), canExecute == null ? null : parameter => canExecute())
        {
        }

        /// <summary>
        /// Creates a command enabled while the predicate answers true; it is re-queried like the others.
        /// </summary>
        public DelegateCommand(Action execute, Func<bool> canExecute, bool requery)
            : this(execute, canExecute)
        {
        }
    }

    /// <summary>
    /// A command that runs an action on its parameter, enabled by an optional predicate.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        /// <summary>
        /// Creates a command that is always enabled.
        /// </summary>
        public DelegateCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// Creates a command enabled while the predicate answers true for the parameter.
        /// </summary>
        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Raised when WPF suggests that the enabled state be queried again.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Answers whether the command is enabled for the parameter.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(Cast(parameter));
        }

        /// <summary>
        /// Runs the action on the parameter.
        /// </summary>
        public void Execute(object parameter)
        {
            _execute(Cast(parameter));
        }

        private static T Cast(object parameter)
        {
            return parameter is T value ? value : default(T);
        }
    }
}
