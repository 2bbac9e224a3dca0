/*
 * Identifies which of the two mobile apps is running.
 */
namespace Bradelin.Common.Enums
{
    public enum EnAppType
    {
        ManagerApp,
        GuestApp
    }
}
