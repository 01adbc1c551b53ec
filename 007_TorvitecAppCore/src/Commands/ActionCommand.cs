using System;
using System.Windows.Input;
using Torvitec.Core;

namespace Torvitec.App.Core.Commands
{
    /// <summary>
    /// A Command which works independent of any Mvvm Framework. It can be used as a replacement for commands from Mvx Framework
    /// and you even don't need to derive from some Mvx Managed ViewModel. But you need at least to pass the callback into the Constructor.
    /// </summary>
    public class ActionCommand : ICommand
    {
        #region Data

        private readonly Action _callback;
        private readonly Func<bool> _canExecute;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionCommand"/> class.
        /// </summary>
        /// <param name="callback">Action to execute when the command is triggered.</param>
        /// <param name="canExecute">Method which checks whether the command can be executed in the current situation.</param>
        public ActionCommand(Action callback, Func<bool> canExecute = null)
        {
            // The callback is required. canExecute may be null, which means the command is always
            // executable.
            Guard.NotNull(callback, nameof(callback));

            _callback = callback;
            _canExecute = canExecute;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">Data which is used in this specific command.</param>
        /// <returns><c>true</c>, if this command can be executed, otherwise <c>false</c>.</returns>
        public bool CanExecute(object parameter)
        {
            if (_canExecute == null)
                return true;

            return _canExecute();
        }

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">Data which is used in this specific command.</param>
        public void Execute(object parameter)
        {
            // Execute runs the callback without consulting CanExecute. The parameter is ignored
            // here and in CanExecute.
            _callback();
        }

        #endregion

        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;
    }
}
