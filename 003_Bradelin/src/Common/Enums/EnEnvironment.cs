/*
 * Deployment targets, from production through on-premise and local debugging.
 */
namespace Bradelin.Common.Enums
{
    public enum EnEnvironment
    {
        Production,
        Staging,
        Development,
        DevCloud,
        CustomerOnPremise,
        Debug,
    }
}
