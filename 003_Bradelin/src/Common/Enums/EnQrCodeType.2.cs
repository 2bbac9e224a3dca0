namespace Bradelin.Common.Enums
{
    public enum EnQrCodeType
    {
        Unknown,
        Sofa1GuestRegistration = 1,
        Sofa1GuestRegistrationV2 = 2,
    }
}
