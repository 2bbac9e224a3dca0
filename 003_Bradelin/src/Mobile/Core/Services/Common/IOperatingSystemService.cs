using Bradelin.Mobile.Core.Services.Device;

namespace Bradelin.Mobile.Core.Services.Common
{
    public interface IOperatingSystemService
    {
        /// <summary>
        /// Gets whether the current running device has support for fingerprint technology.
        /// </summary>
        bool SupportsFingerprint { get; }

        /// <summary>
        /// Get a reference to the device service.
        /// </summary>
        IDevice Device { get; }
    }
}
