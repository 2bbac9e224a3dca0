/*
 * Message without a payload; its type alone names the event.
 */
namespace Bradelin.Mobile.Modules.Login.Message
{
    public class LogoutMessage
    {
    }
}
