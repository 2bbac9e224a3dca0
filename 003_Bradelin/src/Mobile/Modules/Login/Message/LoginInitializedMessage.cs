/*
 * Immutable message that carries whether a user is logged in.
 */
namespace Bradelin.Mobile.Modules.Login.Message
{
    public class LoginInitializedMessage
    {
        public bool IsLoggedIn { get; }

        public LoginInitializedMessage(bool isLoggedIn)
        {
            IsLoggedIn = isLoggedIn;
        }
    }
}
