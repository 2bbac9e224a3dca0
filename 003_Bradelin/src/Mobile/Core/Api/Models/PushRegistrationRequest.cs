/*
 * Request body carrying a device id, a numeric device type and an app type.
 */
using Bradelin.Common.Enums;

namespace Bradelin.Mobile.Core.Api.Models
{
    public class PushRegistrationRequest
    {
        public string DeviceId { get; set; }
        public int DeviceType { get; set; }
        public EnAppType AppType { get; set; }
    }
}
