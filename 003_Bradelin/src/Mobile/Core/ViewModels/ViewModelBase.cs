using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Bradelin.Mobile.Core.Interfaces;
using Bradelin.Mobile.Core.Services;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Bradelin.Mobile.Core.ViewModels
{
    /// <summary>
    /// Base view model with change notification, mirrored busy flags, a command registry that is
    /// refreshed on every property change, and the dispose pattern.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CC0045:Do not derive public classes from protected")]
    public abstract class ViewModelBase : INotifyPropertyChanged, INotifyPropertyChanging, IDisposable
    {


        /// <summary>
        /// Created on first use. InvalidateCommands refreshes the RelayCommand and AsyncCommand
        /// entries in this list, with or without an object parameter.
        /// </summary>
        [JsonIgnore]
        public List<ICommand> Commands => _commands ?? (_commands = new List<ICommand>());

        private bool _isBusy;
        /// <summary>
        ///     Gets or Sets, if view model is "busy"
        ///     Means processing something in background or asynchronous
        ///     thus indicated to the user on the UI
        /// </summary>
        [JsonIgnore]
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                // IsBusy and IsNotBusy set each other. The recursion stops because SetProperty
                // returns false once the value already matches: IsBusy=true sets IsNotBusy=false,
                // which sets IsBusy=true again, which is already true.
                if (SetProperty(ref _isBusy, value))
                {
                    IsNotBusy = !_isBusy;
                }
            }
        }

        public bool IsNotBusy
        {
            get => _isNotBusy;
            set
            {
                if (SetProperty(ref _isNotBusy, value))
                {
                    IsBusy = !_isNotBusy;
                }
            }
        }


        private string _isBusyText;
        [JsonIgnore]
        public string IsBusyText
        {
            get => _isBusyText;
            set => SetProperty(ref _isBusyText, value);
        }

        /// <summary>
        /// IsLoading is independent and is not linked to IsBusy or IsNotBusy.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is loading.
        /// </summary>
        /// <value></value>
        [JsonIgnore]
        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        /// <summary>
        /// Gets if this ViewModel has been initialized.
        /// </summary>
        [JsonIgnore]
        public bool IsInitialized { get; private set; }

        protected bool IsDisposed { get; private set; }

        /// <summary>
        /// Starts as true so that it mirrors _isBusy, which starts as false.
        /// </summary>
        private bool _isNotBusy = true;
        private List<ICommand> _commands;

        #region PropertyChanged/Changing Implementations
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every property change also refreshes the CanExecute of registered commands, so commands
        /// guarded on properties update without extra calls.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            InvalidateCommands();
        }

        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;

        protected virtual void OnPropertyChanging([CallerMemberName]string propertyName = null)
        {
            PropertyChanging?.Invoke(this, new System.ComponentModel.PropertyChangingEventArgs(propertyName));
        }

        public event CommandsInvalidatedEventHandler CommandsInvalidated;

        protected void OnCommandsInvalidated()
        {
            CommandsInvalidated?.Invoke(this, new EventArgs());
        }
        #endregion

        /// <summary>
        /// Performs async/await work.
        /// </summary>
        public virtual async Task InitializeAsync()
        {
            // IsInitialized has a private setter, so overrides must call base for it to become
            // true.
            IsInitialized = true;
            await Task.CompletedTask;
        }


        public virtual void InvalidateCommands()
        {
            foreach (var command in Commands.OfType<RelayCommand>()) { command.RaiseCanExecuteChanged(); }
            foreach (var command in Commands.OfType<AsyncCommand>()) { command.RaiseCanExecuteChanged(); }
            foreach (var command in Commands.OfType<RelayCommand<object>>()) { command.RaiseCanExecuteChanged(); }
            foreach (var command in Commands.OfType<AsyncCommand<object>>()) { command.RaiseCanExecuteChanged(); }
            OnCommandsInvalidated();
        }

        /// <summary>
        /// Navigate to Page
        /// </summary>
        /// <param name="targetPage"></param>
        /// <param name="animated"></param>
        /// <returns></returns>
        public virtual async Task NavigateToPage(Page targetPage, bool animated = false, bool alertException = false)
        {
            // Exceptions are not rethrown. They are passed to ExceptionHandler.Log together with
            // alertException.
            try
            {
                IsBusy = true;
                // Pushes onto the navigation stack of the application's MainPage.
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(targetPage, animated);
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Services.Exceptions.ExceptionHandler.Log(ex, alertException);
            }
        }

        /// <summary>
        /// Every Register helper adds the command to Commands, so property changes refresh its
        /// CanExecute.
        /// </summary>
        protected ICommand RegisterCommand(Action execute, Func<bool> canExecute)
        {
            var command = new RelayCommand(execute, canExecute);
            Commands.Add(command);
            return command;
        }

        protected ICommand RegisterCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            var command = new RelayCommand<object>(execute, canExecute);
            Commands.Add(command);
            return command;
        }

        protected IAsyncCommand RegisterAsyncCommand(Func<Task> execute, Func<bool> canExecute)
        {
            var command = new AsyncCommand(execute, canExecute);
            Commands.Add(command);
            return command;
        }

        protected IAsyncCommand<object> RegisterAsyncCommand(Func<object, Task> execute, Func<object, bool> canExecute)
        {
            var command = new AsyncCommand<object>(execute, canExecute);
            Commands.Add(command);
            return command;
        }


        /// <summary>
        /// Generic property set. Sets the field, runs onChanged if given, and raises
        /// OnPropertyChanging() and OnPropertyChanged().
        /// </summary>
        /// <typeparam name="T">Type of backing field and new value.</typeparam>
        /// <param name="backingStore">Property backing field.</param>
        /// <param name="value">The new value passed to the setter.</param>
        /// <param name="propertyName">The property name as set on the CallerMemberNameAttribute. Do not set.</param>
        /// <param name="onChanged">Action run after the value is stored, before OnPropertyChanged.</param>
        /// <param name="validateValue">Func override to execute before changing the value. If returns false, the set
        /// will abort without setting the value.</param>
        /// <returns></returns>
        [SuppressMessage("Design", "CC0064:Do not expose mutable static fields from public APIs", Justification = "Backing Field.")]
        protected virtual bool SetProperty<T>(
            ref T backingStore, T value,
            [CallerMemberName] string propertyName = "",
            Action onChanged = null,
            Func<T, T, bool> validateValue = null)
        {
            // Equal values return false and raise no events. This is what ends the
            // IsBusy/IsNotBusy mutual updates.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            // validateValue receives the old value and then the new one. Returning false rejects
            // the change with no events.
            if (validateValue != null && !validateValue(backingStore, value))
                return false;

            // Order: PropertyChanging while the old value is still stored, then the store, then
            // onChanged, then PropertyChanged, which also invalidates commands.
            OnPropertyChanging(propertyName);
            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        public virtual void RaiseAllProperties()
        {
            // A null property name tells bindings that every property changed. Unlike
            // OnPropertyChanged, this does not invalidate commands.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }


        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer passes false, so DisposeManaged runs only from Dispose(), while
        /// DisposeUnmanaged runs on both paths. Repeated calls do nothing.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (this.IsDisposed)
                return;

            if (disposing)
                DisposeManaged();

            DisposeUnmanaged();

            this.IsDisposed = true;
        }

        /// <summary>
        /// Dispose from classes implementing ViewModelBase.
        /// </summary>
        protected virtual void DisposeManaged()
        {
        }

        /// <summary>
        /// Place for clean up of unmanaged resources in derrived classes, 
        /// if neccesary at all.
        /// </summary>
        protected virtual void DisposeUnmanaged()
        {
        }

        ~ViewModelBase()
        {
            Dispose(false);
        }
    }
}
