/*
 * Contract for the shared API client: push device registration, a development check, the API
 * address, a version comparison and the current auth token.
 */
using System;
using System.Threading.Tasks;
using Bradelin.Common.Enums;
using Bradelin.Mobile.Core.Api.Contracts.Base;

namespace Bradelin.Mobile.Core.Api
{
    public interface ISofa1ApiClient
    {
        Task<ResultContract> RegisterPushDevice(string token, int deviceType, EnAppType appType);
        bool IsDev();
        Uri GetHttpApiAddress();
        Task<bool> IsApiVersionGreaterOrEqualAsync(int major, int minor, int hotfix, int build);
        string AuthToken { get; }
    }
}
