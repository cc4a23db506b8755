// Stands in for the CAD host's managed API: colours (Teigha.Colors).

namespace Teigha.Colors
{
    /// <summary>
    /// The 256 colours of the AutoCAD Color Index. 0 (ByBlock) is black; 1 to 9 are fixed colours;
    /// 10 to 249 are 24 hues 15 degrees apart, each in 5 values (full, 0.8, 0.6, 0.5, 0.3) at full
    /// and at half saturation; 250 to 255 are greys from dark to white.
    /// </summary>
    public static class EntityColor
    {
        private static readonly int[] palette = BuildPalette();

        /// <summary>
        /// The index, 1 to 255, of the palette colour nearest to the RGB colour.
        /// </summary>
        public static byte LookUpAci(byte r, byte g, byte b)
        {
            int best = 1;
            int bestDistance = int.MaxValue;
            for (int index = 1; index < 256; index++)
            {
                int dr = (palette[index] >> 16 & 0xFF) - r;
                int dg = (palette[index] >> 8 & 0xFF) - g;
                int db = (palette[index] & 0xFF) - b;
                int distance = dr * dr + dg * dg + db * db;
                if (distance < bestDistance)
                {
                    best = index;
                    bestDistance = distance;
                }
            }
            return (byte)best;
        }

        /// <summary>
        /// The colour of an index as 0xRRGGBB.
        /// </summary>
        public static int LookUpRgb(byte aci)
        {
            return palette[aci];
        }

        private static int[] BuildPalette()
        {
            var colors = new int[256];
            int[] fixedColors = { 0x000000, 0xFF0000, 0xFFFF00, 0x00FF00, 0x00FFFF, 0x0000FF, 0xFF00FF, 0xFFFFFF, 0x808080, 0xC0C0C0 };
            fixedColors.CopyTo(colors, 0);

            double[] values = { 1.0, 0.8, 0.6, 0.5, 0.3 };
            for (int index = 10; index < 250; index++)
            {
                double hue = (index / 10 - 1) * 15;
                double saturation = index % 2 == 0 ? 1.0 : 0.5;
                colors[index] = FromHsv(hue, saturation, values[index % 10 / 2]);
            }

            for (int index = 250; index < 256; index++)
            {
                int grey = (int)(51 + (index - 250) * 204 / 5.0);
                colors[index] = grey << 16 | grey << 8 | grey;
            }
            return colors;
        }

        private static int FromHsv(double hue, double saturation, double value)
        {
            double sector = hue / 60;
            double fraction = sector - Math.Floor(sector);
            double max = value * 255;
            double min = max * (1 - saturation);
            double falling = max - (max - min) * fraction;
            double rising = min + (max - min) * fraction;
            double r, g, b;
            switch ((int)sector)
            {
                case 0: (r, g, b) = (max, rising, min); break;
                case 1: (r, g, b) = (falling, max, min); break;
                case 2: (r, g, b) = (min, max, rising); break;
                case 3: (r, g, b) = (min, falling, max); break;
                case 4: (r, g, b) = (rising, min, max); break;
                default: (r, g, b) = (max, min, falling); break;
            }
            return (int)r << 16 | (int)g << 8 | (int)b;
        }
    }
}
