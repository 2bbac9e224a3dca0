/*
 * Kinds of QR code that ParseQrCode reports; Unknown makes it throw.
 */
namespace Bradelin.Common.Enums
{
    public enum EnQrCodeType
    {
        Unknown,
        Vendor,
        Station,
        Sessionrange,
        ApplicationInvitation,
        WhenIWork,
        Sofa1Innowerk,
        Sofa1GuestRegistrationV2,
        Sofa1Credit,
        Sofa1GuestRegistration
    }
}
