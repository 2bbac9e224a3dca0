/*
 * Formats a log entry can be written in.
 */
namespace Bradelin.Mobile.Core.Logging.Enums
{
    public enum EnLogOutputVariant
    {
        Plain,
        Csv,
        Console
    }
}
