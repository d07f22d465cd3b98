/*
 * Holds connection type labels as constants. All but SHOUT are padded with leading spaces to eight
 * characters; for example, RING is six spaces followed by RD.
 */
using DrameNix.Common;

namespace QuabeVia.Components.ButtonBoard.Usb
{
    internal static class ConnectionStateExtensions
    {
        public const string C2C       = "     C2C";
        public const string CDT       = "     CDT";
        public const string CDT_BOXON = "  BOX-ON";
        public const string SHOUT     = "SD";
        public const string RING      = "      RD";
        public const string INTERCOM  = "     ICM";
        public const string PRIVATE   = "      P ";
        public const string HOOT      = "    HOOT";
    }
}
