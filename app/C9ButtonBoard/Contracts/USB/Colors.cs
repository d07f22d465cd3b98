/*
 * 16-bit colour values for button packets, plus helpers that build colours from 8-bit red, green
 * and blue. The named values are settable static fields, and yellow, cyan and purple are ORs of
 * the red, green and blue fields. RGB565 packs 5-6-5 bits and gives color_red for pure red,
 * Convert8888RGBto555RGB packs 5-5-5 bits, and RgbToInt builds a 24-bit int.
 */
namespace C9ButtonBoard.Contracts.USB
{
    public static class Colors
    {
        public static ushort color_black = 0;
        public static ushort color_grayscale10 = 21130;
        public static ushort color_white = 0xFFFF;
        public static ushort color_red = 0xF800;
        public static ushort color_green = 0x03E0;
        public static ushort color_blue = 0x001F;
        /// <summary>
        /// Static fields initialize in textual order, so these three must stay below red, green and
        /// blue, or they would read zeros.
        /// </summary>
        public static ushort color_yellow = (ushort)(Colors.color_red | Colors.color_green);
        public static ushort color_cyan = (ushort)(Colors.color_green | Colors.color_blue);
        public static ushort color_purple = (ushort)(Colors.color_red | Colors.color_blue);
        public static ushort color_darkblue = 0x09CB;
        public static ushort color_darkRed = 0x8800;
        public static ushort color_darkGreen = 0x200;
        public static ushort color_lightYellow = 0xFFE0;
        public static ushort color_brown = 0x7A82;
        public static ushort color_lightBrown = 0xE481;
        public static ushort color_darkAmber = 0x8A00;
        public static ushort color_darkAmber_dark = 0xBAC0;
        public static ushort color_salmon = 0xF986;
        public static ushort color_salmon_dark = 0xFA69;
        public static ushort color_kaitoke_green = 0x032C;
        public static ushort color_kaitoke_green_dark = 0x0186;
        public static ushort color_light_red = 0xF266;
        public static ushort color_bittersweet_red = 0xFAEB;

        public static int RgbToInt(int red, int green, int blue)
        {
            // + binds tighter than <<, so this is ((red << 8) + green) << 8, plus blue: 1, 2 and 3
            // give 0x010203.
            return ((red << 8) + green << 8) + blue;
        }

        public static ushort RGB565(int red, int green, int blue)
        {
            // Keeps the top 5 bits of red and blue and the top 6 of green: 255, 0, 0 gives 31 <<
            // 11 = 0xF800, the same as color_red, and white gives 0xFFFF.
            byte r = (byte)(red >> 3);
            byte g = (byte)(green >> 2);
            byte b = (byte)(blue >> 3);

            return (ushort)((r << 11) | (g << 5) | b);
        }

        /// <summary>
        /// Convert 24 bit RGB into 16 bit. First 5 bits for red, next 5 bits for green, last 5 bits for blue
        /// </summary>
        public static ushort Convert8888RGBto555RGB(int red, int green, int blue)
        {
            // All three channels keep 5 bits and red shifts by only 10, so white gives 0x7FFF, and
            // the top bit stays 0 for inputs within 0-255.
            byte r = (byte)(red >> 3);
            byte g = (byte)(green >> 3);
            byte b = (byte)(blue >> 3);

            return (ushort)((r << 10) | (g << 5) | b);
        }
    }
}
