/*
 * Event signatures for the login flow. Registration and password-change completion use the sender
 * and EventArgs pattern, state changes carry LoginStateEventArgs, and the rest take no arguments.
 */
namespace Bradelin.Mobile.Modules.Login.ViewModels
{
    public delegate void LoginStateChangedEventHandler(LoginStateEventArgs args);
    public delegate void LoginCompletedEventHandler();
    public delegate void LoginFailedEventHandler();
    public delegate void LogoutCompletedEventHandler();
    public delegate void RegistrationCompletedEventHandler(object sender, System.EventArgs e);
    public delegate void PasswordChangeErrorEventHandler();
    public delegate void PasswordChangeCompletedEventHandler(object sender, System.EventArgs e);
    public delegate void PasswordChangedEventHandler();
}
