/*
 * The two session states reported by login state changes.
 */
namespace Bradelin.Mobile.Modules.Login.ViewModels
{
    public enum LoginStates
    {
        LoggedIn,
        LoggedOff
    }
}
