/*
 * Event data carrying one LoginStates value.
 */
using System;

namespace Bradelin.Mobile.Modules.Login.ViewModels
{
    public class LoginStateEventArgs : EventArgs
    {
        public LoginStates LoginState { get; set; }
    }
}
