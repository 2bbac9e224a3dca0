/*
 * Builds a shade of a color by keeping its hue, setting fixed saturation and brightness, then
 * passing each RGB channel through GetRandomComponent with the same bounds.
 */
using System.Drawing;

namespace Bradelin.Mobile.Core.Extensions
{
    public static class ColorExtensions
    {
        public static Color GetRandomShade(this Color c,
            int clampMin, int clampMax, double clampSaturation, double clampBrightness)
        {
            var hsb = c.ToHsb();
            // Only the hue carries over. The caller's saturation and brightness replace the
            // original ones.
            c = new HSBColor(hsb.Hue, clampSaturation, clampBrightness).ToColor();

            var r = c.R.GetRandomComponent(clampMin, clampMax);
            var g = c.G.GetRandomComponent(clampMin, clampMax);
            var b = c.B.GetRandomComponent(clampMin, clampMax);
            return Color.FromArgb(r, g, b);
        }
    }
}
