/*
 * Converts between System.Drawing colours and hue, saturation and brightness, and moves single
 * colour components by a random amount. ToColor uses the sector method of HSV-to-RGB conversion.
 * ToHsb takes the hue from Color.GetHue and works out saturation and brightness from the largest
 * and smallest channel. The shared Random is locked while it is used because System.Random is not
 * thread-safe.
 */
using System;
using System.Drawing;

namespace Bradelin.Mobile.Core.Extensions
{
    /// <summary>
    /// A colour as hue (0-360), saturation (0-1) and brightness (0-1).
    /// </summary>
    public struct HSBColor
    {
        public double Hue { get; }
        public double Saturation { get; }
        public double Brightness { get; }

        public HSBColor(double hue, double saturation, double brightness)
        {
            Hue = hue;
            Saturation = saturation;
            Brightness = brightness;
        }

        public Color ToColor()
        {
            // Example: hue 120, saturation 1 and brightness 1 give c 1, x 0 and m 0. Hue 120 falls
            // in the 120-180 branch, which gives (0, 1, 0), so the result is green (0, 255, 0).
            var c = Brightness * Saturation;
            var x = c * (1 - Math.Abs(Hue / 60 % 2 - 1));
            var m = Brightness - c;
            var (r, g, b) = Hue < 60 ? (c, x, 0d) : Hue < 120 ? (x, c, 0d) : Hue < 180 ? (0d, c, x)
                : Hue < 240 ? (0d, x, c) : Hue < 300 ? (x, 0d, c) : (c, 0d, x);
            return Color.FromArgb((int)Math.Round((r + m) * 255), (int)Math.Round((g + m) * 255), (int)Math.Round((b + m) * 255));
        }
    }

    public static class HSBColorExtensions
    {
        private static readonly Random Random = new Random();

        public static HSBColor ToHsb(this Color color)
        {
            var max = Math.Max(color.R, Math.Max(color.G, color.B)) / 255d;
            var min = Math.Min(color.R, Math.Min(color.G, color.B)) / 255d;
            return new HSBColor(color.GetHue(), max == 0 ? 0 : (max - min) / max, max);
        }

        /// <summary>
        /// The component moved by a random amount of up to 32 either way, kept between min and max.
        /// </summary>
        public static int GetRandomComponent(this byte component, int min, int max)
        {
            int value;
            lock (Random)
            {
                // Next's upper bound is exclusive, so the shift runs from -32 to 32.
                value = component + Random.Next(-32, 33);
            }

            return Math.Max(min, Math.Min(max, value));
        }
    }
}
