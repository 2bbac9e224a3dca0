/*
 * Event payload that holds one access token, set once in the constructor and read-only afterwards.
 */
using System;

namespace Bradelin.Mobile.Modules.Login.ViewModels
{
    public class AuthenticationCompletedEventArgs : EventArgs
    {
        public string AccessToken { get; }

        public AuthenticationCompletedEventArgs(string accessToken)
        {
            AccessToken = accessToken;
        }
    }
}
