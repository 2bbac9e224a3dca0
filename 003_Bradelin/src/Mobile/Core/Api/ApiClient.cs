/*
 * Wraps the base API client for the mobile app: it exposes the access token and a changeable base
 * address, registers a device for push notifications, and checks the server's reported version.
 * Requests go through the base class's GET and POST helpers, and GET results carry Success, Data
 * and ExceptionMessage. The version check fetches version data from the server through
 * LoadApiInformation on every call, with no caching.
 */
using Bradelin.Api.Models.DataTransfer;
using Bradelin.Common.Enums;
using Bradelin.Mobile.Core.Api.Contracts;
using Bradelin.Mobile.Core.Api.Contracts.Base;
using Bradelin.Mobile.Core.Api.Models;
using Bradelin.Mobile.Core.Logging;
using Bradelin.Mobile.Core.Logging.Enums;
using Bradelin.Mobile.Core.Services.Exceptions;
using System;
using System.Threading.Tasks;

namespace Bradelin.Mobile.Core.Api
{
    public class ApiClient : ApiClientBase, ISofa1ApiClient
    {
        public ApiClient(Guid vendorApiKey, string accessToken, Uri apiUrl = null)
            : base(vendorApiKey, accessToken, apiUrl)
        {
            
        }

        public string AuthToken
        {
            get => _accessToken;
        }

        public string ApiAddress
        {
            get => HttpApiAddress?.ToString();
            set
            {
                if (value == null) return;
                // Setting the address that is already in use does nothing, so no new Uri is built.
                if (HttpApiAddress.ToString() == value) return;

                // A string that is not a valid absolute URI makes the Uri constructor throw; the
                // error is only logged and the previous address stays in place.
                try
                {
                    HttpApiAddress = new Uri(value);
                }
                catch (Exception exp)
                {
                    ExceptionHandler.Log(exp);
                }
            }
        }
    
        public Task<ResultContract> RegisterPushDevice(string token, int deviceType, EnAppType appType)
        {
            // The push token is sent as the request's DeviceId.
            return ExecutePostActionAsync<ResultContract>(
                "api/App/RegisterPushDevice",
                new PushRegistrationRequest { DeviceId = token, DeviceType = deviceType, AppType = appType });
        }

        public async Task<bool> IsApiVersionGreaterOrEqualAsync(int major, int minor, int hotfix, int build)
        {
            // If the version data cannot be loaded, the exception propagates to the caller instead
            // of the method returning false.
            var apiInfo = await LoadApiInformation();

            // if major less than checked major-version, return false
            if (apiInfo.Major <= major)
            {
                if (apiInfo.Major == major)
                {
                    if (apiInfo.Minor <= minor)
                    {
                        if (apiInfo.Minor == minor)
                        {
                            if (apiInfo.Hotfix <= hotfix)
                            {
                                if (apiInfo.Hotfix == hotfix)
                                {
                                    return apiInfo.Build >= build;
                                }

                                return false;
                            }

                            return true;
                        }
                        return false;
                    }

                    return true;
                }
                return false;
            }

            return true;
        }

        private async Task<ApiInformationDto> LoadApiInformation()
        {
            var result = await ExecuteGetActionAsync<ApiInformationDto>("api/System/Version");

            // A failed request becomes a plain Exception carrying the result's message, so callers
            // cannot tell it apart by type.
            if (!result.Success)
            {
                throw new Exception(result.ExceptionMessage);
            }

            var apiInformation = result.Data;
            
            LogService.Instance.LogDebug("API Information: Host: '" + apiInformation.Host + "' Version: '" + apiInformation.Version + "'", EnLogSource.System);
            
            return apiInformation;
        }
    }
}
