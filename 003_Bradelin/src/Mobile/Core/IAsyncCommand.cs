/*
 * Async command contracts extending ICommand, with a parameterless form and a typed-parameter
 * form, each offering an awaitable execute and a typed can-execute check.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Bradelin.Mobile.Core
{
    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync();
        bool CanExecute();
    }

    public interface IAsyncCommand<T> : ICommand
    {
        Task ExecuteAsync(T parameter);
        bool CanExecute(T parameter);
    }
}
