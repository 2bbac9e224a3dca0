namespace Bradelin.Mobile.Core.Logging.Enums
{
    /// <summary>
    /// Identifies a log originator.
    /// </summary>
    public enum EnLogSource
    {
        System,
        User,
        GuestApp,
        Application,
        Module,
        UI
    }
}
