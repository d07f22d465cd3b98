/*
 * Holds a HID device event's type, pid and vid as integers.
 */
namespace MineTra.Components.Gateway
{
    public class HidDeviceEvent
    {
        public int type { get; set; }
        public int pid { get; set; }
        public int vid { get; set; }
    }
}
