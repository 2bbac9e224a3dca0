/*
 * Wraps an asynchronous delegate as a command that will not start while a previous run is still in
 * progress. ExecuteAsync checks CanExecute, sets _isExecuting around the awaited delegate, clears
 * it in finally, and then raises CanExecuteChanged so bound controls query the command again. The
 * ICommand members start ExecuteAsync without awaiting it and pass the task to
 * FireAndForgetSafeAsync with the optional error handler. Direct callers of ExecuteAsync receive
 * any exception themselves. AsyncCommand<T> repeats the same logic with a typed parameter.
 */
using Bradelin.Mobile.Core.Extensions;
using Bradelin.Mobile.Core.Interfaces;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Bradelin.Mobile.Core
{
    public class AsyncCommand : IAsyncCommand
    {
        /// <summary>
        /// Prevents overlapping runs: it is true from just before the delegate is awaited until
        /// that delegate completes or throws.
        /// </summary>
        private bool _isExecuting;
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;
        private readonly IErrorHandler _errorHandler;

        public event EventHandler CanExecuteChanged;

        public AsyncCommand(
        Func<Task> execute,
        Func<bool> canExecute = null,
        IErrorHandler errorHandler = null)
        {
            _execute = execute;
            _canExecute = canExecute;
            _errorHandler = errorHandler;
        }

        public bool CanExecute()
        {
            // A null canExecute counts as always allowed. While a run is active the result is
            // false, whatever the delegate would return.
            return !_isExecuting && (_canExecute?.Invoke() ?? true);
        }

        public async Task ExecuteAsync()
        {
            if (CanExecute())
            {
                try
                {
                    _isExecuting = true;
                    await _execute();
                }
                finally
                {
                    _isExecuting = false;
                }
            }

            // This runs whether or not the delegate ran, so a refused second call still notifies.
            // It is skipped if the delegate threw, because the exception leaves the method right
            // after the finally block.
            RaiseCanExecuteChanged();
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        #region explicit implmentations

        void ICommand.Execute(object parameter) => ExecuteAsync().FireAndForgetSafeAsync(_errorHandler);


        bool ICommand.CanExecute(object parameter) => CanExecute();
        #endregion
    }

    public class AsyncCommand<T> : IAsyncCommand<T>
    {
        private bool _isExecuting;
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;
        private readonly IErrorHandler _errorHandler;

        public event EventHandler CanExecuteChanged;

        public AsyncCommand(
        Func<T, Task> execute,
        Func<T, bool> canExecute = null,
        IErrorHandler errorHandler = null)
        {
            _execute = execute;
            _canExecute = canExecute;
            _errorHandler = errorHandler;
        }

        public bool CanExecute(T parameter)
        {
            return !_isExecuting && (_canExecute?.Invoke(parameter) ?? true);
        }

        public async Task ExecuteAsync(T parameter)
        {
            if (CanExecute(parameter))
            {
                try
                {
                    _isExecuting = true;
                    await _execute(parameter);
                }
                finally
                {
                    _isExecuting = false;
                }
            }

            RaiseCanExecuteChanged();
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        #region Explicit implementations
        /// <summary>
        /// If the parameter is not of type T, the cast throws before ExecuteAsync starts.
        /// </summary>
        void ICommand.Execute(object parameter) => ExecuteAsync((T)parameter).FireAndForgetSafeAsync(_errorHandler);


        bool ICommand.CanExecute(object parameter) => CanExecute((T)parameter);
        #endregion
    }
}
