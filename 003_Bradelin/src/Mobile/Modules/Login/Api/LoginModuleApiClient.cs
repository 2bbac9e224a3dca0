/*
 * Wraps the account endpoints on top of ApiClientBase. It posts bodies built as anonymous objects
 * to api/Account routes and returns the base class's result contracts. Login and Logoff change who
 * the app acts as. Both send a NewAuthTokenMessage with the new token (null on logoff) and raise
 * AuthenticationModeChanged, so listeners can react.
 */
using System;
using System.Threading.Tasks;
using Bradelin.Api.Models.DataTransfer;
using Bradelin.Mobile.Core.Api;
using Bradelin.Mobile.Core.Api.Contracts;
using Bradelin.Mobile.Core.Api.Contracts.Base;
using Bradelin.Mobile.Core.Messages;
using Bradelin.Mobile.Core.Services.Exceptions;
using Xamarin.Forms;

namespace Bradelin.Mobile.Modules.Login.Api
{
    /// <summary>
    /// Account calls of the login module: token login, registration (named or anonymous), user info,
    /// password change, forgotten password and logout.
    /// </summary>
    public class LoginModuleApiClient : ApiClientBase, ILoginModuleApiClient
    {
        public LoginModuleApiClient(Guid vendorApiKey, string accessToken, Uri apiUrl = null)
            : base(vendorApiKey, accessToken, apiUrl)
        {
        }

        /// <summary>
        /// Raised after a successful login and after every Logoff, with empty event arguments.
        /// </summary>
        public event AuthenticationModeChanged AuthenticationModeChanged;

        public async Task<AuthenticationResultContract> LoginAsync(string username, string password, bool isGestureLogin = false)
        {
            // A failed login returns the result as it is and sends no message, so the other
            // clients keep their old token.
            var result = await PostAuthenticationAsync(username, password, isGestureLogin);
            if (result.Success)
            {
                // hand the new token to every other api client
                MessagingCenter.Send(new NewAuthTokenMessage(result.AccessToken), nameof(NewAuthTokenMessage));
                AuthenticationModeChanged?.Invoke(this, EventArgs.Empty);
            }
            return result;
        }

        /// <summary>
        /// Every field goes into the JSON body as given. Nothing is checked here, not even whether
        /// the password and its confirmation match.
        /// </summary>
        public Task<ResultContract> RegisterUserAsync(string name, string email, string password, string confirmPassword, Guid vendorApiKey, string anonymousUserId = "")
        {
            return ExecutePostActionAsync<ResultContract>("api/Account/Register", new
            {
                Name = name,
                Email = email,
                Password = password,
                ConfirmPassword = confirmPassword,
                VendorApiKey = vendorApiKey,
                AnonymousUserId = anonymousUserId
            });
        }

        public Task<RegisterAnonymousResultModel> RegisterAnonymousAsync(Guid vendorApiKey, string appUserId)
        {
            return ExecutePostActionAsync<RegisterAnonymousResultModel>("api/Account/RegisterAnonymous",
                new { VendorApiKey = vendorApiKey, AppUserId = appUserId });
        }

        public Task<ResultContract> ChangePasswordAsync(string oldPassword, string newPassword, string confirmNewPassword)
        {
            return ExecutePostActionAsync<ResultContract>("api/Account/ChangePassword",
                new { OldPassword = oldPassword, NewPassword = newPassword, ConfirmPassword = confirmNewPassword });
        }

        public Task<ResultContract> UserInfoUpdateAsync(UserInfoDto model)
        {
            // A PUT to api/Account, with the action name UserInfo passed to the base helper as a
            // separate argument.
            return ExecutePutActionAsync<ResultContract, UserInfoDto>("api/Account", "UserInfo", model);
        }

        public Task<ResultContract> ForgotPasswordAsync(Guid vendorApiKey, string email)
        {
            return ExecutePostActionAsync<ResultContract>("api/Account/ForgotPassword",
                new { Email = email, VendorApiKey = vendorApiKey });
        }

        public void Logoff()
        {
            // The server is told to log out only when a token exists. Without a token the request
            // is skipped, but the local logout below still runs.
            if (!string.IsNullOrEmpty(_accessToken))
            {
                // the request takes the current token with it before the token is dropped below
                ExecutePostActionAsync<ResultContract>("api/Account/Logout", null)
                    .ContinueWith(t => ExceptionHandler.Log(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
            }
            // Runs without waiting for the logout request, so the local sign-out happens at once
            // and a failed request is only logged.
            MessagingCenter.Send(new NewAuthTokenMessage(null), nameof(NewAuthTokenMessage));
            AuthenticationModeChanged?.Invoke(this, EventArgs.Empty);
        }

        public Task<GetResultContract<UserInfoDto>> GetUserInfoAsync()
        {
            return ExecuteGetActionAsync<UserInfoDto>("api/Account/UserInfo");
        }
    }
}
