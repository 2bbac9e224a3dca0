/*
 * Station categories, with explicit values spaced one thousand apart.
 */
namespace Bradelin.Common.Enums
{
    public enum EnStationType
    {
        Restaurant = 1000,
        Hotel = 2000,
        Retail = 3000,
        Event = 4000,
        Misc = 5000,
    }
}
