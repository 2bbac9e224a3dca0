/*
 * Tag keys numbered 0 to 5 in declaration order, so reordering them shifts their values.
 */
namespace Galnetro.Enums
{
    public enum EnGuestWarningPushTag
    {
        StationId = 0,
        RegistrationId,
        Name,
        WarningStart,
        WarningEnd,
        Hash,
    }
}
