/*
 * Abstract base for the login variants. Subclasses implement Login, and the base wires
 * LoginCommand to it and provides IsLoggedOn, whose change notification LoginViewModel listens
 * for. Failures are reported through LoginError, which is raised by OnLoginError.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Bradelin.Mobile.Core.ViewModels;

namespace Bradelin.Mobile.Modules.Login.ViewModels
{
    public abstract class LoginViewModelBase : ViewModelBase
    {
        private bool _isLoggedOn;

        public LoginViewModelBase()
        {
            LoginCommand = new RelayCommand(ExecuteLoginCommand, CanExecuteLoginCommand);
        }

        public ICommand LoginCommand { get; }

        public bool IsLoggedOn
        {
            get { return _isLoggedOn; }
            set
            {
                if (_isLoggedOn != value)
                {
                    _isLoggedOn = value;
                    // Raised only on a real change, so a listener sees each transition to true
                    // once.
                    OnPropertyChanged("IsLoggedOn");
                }
            }
        }

        public delegate void LoginErrorEventHandler(object sender, EventArgs e);

        public event LoginErrorEventHandler LoginError;
        public abstract Task Login();

        protected virtual bool CanExecuteLoginCommand()
        {
            return true;
        }

        /// <summary>
        /// This is async void, so exceptions from Login are not returned to whoever executed the
        /// command.
        /// </summary>
        private async void ExecuteLoginCommand()
        {
            await Login();
        }

        protected virtual void OnLoginError()
        {
            LoginError?.Invoke(this, new EventArgs());
        }
    }
}
