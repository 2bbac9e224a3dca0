/*
 * Carries a new authentication token string as a settable message payload.
 */
namespace Bradelin.Mobile.Core.Messages
{
    public class NewAuthTokenMessage
    {
        public string AuthToken { get; set; }

        public NewAuthTokenMessage(string authToken)
        {
            AuthToken = authToken;
        }
    }
}
