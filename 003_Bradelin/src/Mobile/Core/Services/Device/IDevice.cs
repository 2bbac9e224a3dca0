using System;

namespace Bradelin.Mobile.Core.Services.Device
{
    public interface IDevice
    {
        /// <summary>
        /// Unique Device Identifier.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Device display instance.
        /// </summary>
        IDisplay Display { get; }

        /// <summary>
        /// Device name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Device firmware version.
        /// </summary>
        string FirmwareVersion { get; }

        /// <summary>
        /// Device hardware version.
        /// </summary>
        string HardwareVersion { get; }

        /// <summary>
        /// Device manufacturer.
        /// </summary>
        string Manufacturer { get; }

        /// <summary>
        /// Total device memory in bytes.
        /// </summary>
        long TotalMemory { get; }

        /// <summary>
        /// Culture language.
        /// </summary>
        string LanguageCode { get; }

        /// <summary>
        /// Get the time zone offset of this device.
        /// </summary>
        double TimeZoneOffset { get; }

        /// <summary>
        /// Get the full time zone value (i.e. W. Europe Daylight Time).
        /// </summary>
        string TimeZone { get; }

        /// <summary>
        /// Get the current orientation.
        /// </summary>
        Orientation Orientation { get; }
    }

    [Flags]
    public enum Orientation
    {
        None = 0,

        Portrait = 1 << 0,
        Landscape = 1 << 1,

        // composite orientations are a combination of the above values
        PortraitUp = Portrait | 1 << 2,
        PortraitDown = Portrait | 1 << 3,
        LandscapeLeft = Landscape | 1 << 4,
        LandscapeRight = Landscape | 1 << 5,
    }


}
