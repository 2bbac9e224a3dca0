namespace Bradelin.Mobile.Core.Services.Device
{
    public interface IDisplay
    {
        /// <summary>
        /// Height of the screen in pixels.
        /// </summary>
        int Height { get; }

        /// <summary>
        /// Width of the screen in pixels.
        /// </summary>
        int Width { get; }

        /// <summary>
        /// Horizontal number of pixels per inch.
        /// </summary>
        double Xdpi { get; }

        /// <summary>
        /// Vertical number of pixels per inch.
        /// </summary>
        double Ydpi { get; }

        /// <summary>
        /// Screen size "multiplier".
        /// </summary>
        double Scale { get; }

        /// <summary>
        /// Convert inches to device independent units based on added inches.
        /// </summary>
        /// <param name="inches">Inches to be converted to width request.</param>
        double WidthRequestInInches(double inches);

        /// <summary>
        /// Convert inches to device independent units based on added inches.
        /// </summary>
        /// <param name="inches">Inches to be converted to height request.</param>
        double HeightRequestInInches(double inches);
    }
}
