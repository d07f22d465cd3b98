namespace C9ButtonBoard.Contracts
{
    /// <summary>
    /// Standard colours and RGB coverter/fetchers
    /// </summary>
    public static class Colors
    {
        public static ushort color_black = 0;
        /// <summary>
        /// Values are 16-bit RGB565: 5 bits red in 15-11, 6 bits green in 10-5, 5 bits blue in 4-0.
        /// </summary>
        public static ushort color_grayscale10 = 0x528A; // 82,82,82;
        public static ushort color_white = 0xFFFF;
        public static ushort color_red = 0xF800;
        /// <summary>
        /// 0x03E0 sets only the lower five of green's six bits, so this green is not at full
        /// strength.
        /// </summary>
        public static ushort color_green = 0x03E0;
        public static ushort color_blue = 0x001F;
        /// <summary>
        /// Combined colours OR the primaries; static field initialisers run in textual order, so
        /// red, green and blue must stay declared above these.
        /// </summary>
        public static ushort color_yellow = (ushort)(color_red | color_green);
        public static ushort color_cyan = (ushort)(color_green | color_blue);
        public static ushort color_purple = (ushort)(color_red | color_blue);
        public static ushort color_darkblue = 0x09CB;
        public static ushort color_darkRed = 0x8800;
        /// <summary>
        /// a bit darker than dark green
        /// </summary>
        public static ushort color_darkGreen = 0x200;
        public static ushort color_lightYellow = 0xFFE0;
        /// <summary>
        /// just a dirty brown
        /// </summary>
        public static ushort color_brown = 0x7A82;
        public static ushort color_lightBrown = 0xE481;
        public static ushort color_darkAmber = 0x8A00;
        public static ushort color_darkAmber_dark = 0xBAC0;
        public static ushort color_salmon = 0xF986;
        public static ushort color_salmon_dark = 0xFA69;
        public static ushort color_kaitoke_green = 0x032C;
        public static ushort color_kaitoke_green_dark = 0x186;
        public static ushort color_light_red = 0xF266;
        public static ushort color_bittersweet_red = 0xFAEB;



        /// <summary>
        /// Translate integer RGB
        /// </summary>
        /// <param name="red">0-255</param>
        /// <param name="green">0-255</param>
        /// <param name="blue">0-255</param>
        /// <returns>int representation of RGB</returns>
        public static int RgbToInt(int red, int green, int blue)
        {
            // Shift binds more loosely than +, so this parses as ((red << 8) + green) << 8 then +
            // blue, giving 0xRRGGBB. Inputs above 255 spill into the next byte.
            return ((red << 8) + green << 8) + blue;
        }
        /// <summary>
        /// 5,6,5 RGB translation : wastes 1 bit on Green. TL::dr color goes in, register number comes out
        /// </summary>
        public static ushort RGB565(int red, int green, int blue)
        {
            // Keeps the top 5 bits of red, the top 6 of green and the top 5 of blue: (255,255,255)
            // gives 0xFFFF and (255,0,0) gives 0xF800.
            byte b16Red = (byte)(red >> 3);
            byte b16Green = (byte)(green >> 2);
            byte b16Blue = (byte)(blue >> 3);
            return (ushort)((b16Red << 11) | (b16Green << 5) | b16Blue);
        }

        /// <summary>
        /// 5,5,5 RGB translation : Bit 15 is left 0 to allow special colouring
        /// </summary>
        /// <param name="red">0-255</param>
        /// <param name="green">0-255</param>
        /// <param name="blue">0-255</param>
        public static ushort Convert8888RGBto555RGB(int red, int green, int blue)
        {
            // 5 bits per channel at 14-10, 9-5 and 4-0 leaves bit 15 clear: (255,255,255) gives
            // 0x7FFF.
            byte b16Red = (byte)(red >> 3);
            byte b16Green = (byte)(green >> 3);
            byte b16Blue = (byte)(blue >> 3);
            return (ushort)((b16Red << 10) | (b16Green << 5) | b16Blue);
        }
    }
}
