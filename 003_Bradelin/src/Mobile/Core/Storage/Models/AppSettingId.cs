/*
 * Keys for stored app settings. Values are implicit, from LastLoginUsername as 0 to LoginFinished
 * as 13, so inserting or reordering members shifts them.
 */
namespace Bradelin.Mobile.Core.Storage.Models
{
    public enum AppSettingId
    {
        LastLoginUsername,
        LastLoginPassword,
        LastLoginGesture,
        CurrentStationId,
        RememberMe,
        RememberMeLoginProvider,
        StampRotations,
        DisclaimerVersion,
        AnonymousUserId,
        AnonymousDeviceId,
        IsAnonymous,
        Environment,
        UseBiometric,
        LoginFinished,
    }
}
