/*
 * Login module API contract: password or gesture login, user and anonymous registration, password
 * change and reset, user info read and update, and logoff. An event reports changes of the
 * authentication mode. Registration and password reset are scoped by a vendor key.
 */
using System;
using System.Threading.Tasks;
using Bradelin.Api.Models.DataTransfer;
using Bradelin.Mobile.Core.Api;
using Bradelin.Mobile.Core.Api.Contracts;
using Bradelin.Mobile.Core.Api.Contracts.Base;

namespace Bradelin.Mobile.Modules.Login.Api
{
    public interface ILoginModuleApiClient
    {
        event AuthenticationModeChanged AuthenticationModeChanged;

        /// <summary>
        /// A gesture login uses the same username and password parameters, chosen by the flag.
        /// </summary>
        Task<AuthenticationResultContract> LoginAsync(string username, string password, bool isGestureLogin = false);

        /// <summary>
        /// Registration can carry an anonymous user id, and the password is passed with its
        /// confirmation.
        /// </summary>
        Task<ResultContract> RegisterUserAsync(
            string name, 
            string email, 
            string password,
            string confirmPassword, 
            Guid vendorApiKey, 
            string anonymousUserId = "");

        /// <summary>
        /// Returns its own result model, not a ResultContract.
        /// </summary>
        Task<RegisterAnonymousResultModel> RegisterAnonymousAsync(Guid vendorApiKey, string appUserId);

        Task<ResultContract> ChangePasswordAsync(string oldPassword, string newPassword, string confirmNewPassword);

        Task<ResultContract> UserInfoUpdateAsync(UserInfoDto model);

        Task<ResultContract> ForgotPasswordAsync(Guid vendorApiKey, string email);

        void Logoff();

        Task<GetResultContract<UserInfoDto>> GetUserInfoAsync();
    }
}
