// Stands in for the key codes of the Win32Input library, with only the keys that the automation
// library names. The values are the Windows virtual-key codes.
namespace Win32Input
{
    public enum KeyCode
    {
        CONTROL = 0x11,
        Escape = 0x1B,
        ESC = Escape,
        PAGEUP = 0x21,
        PAGEDOWN = 0x22,
        DELETE = 0x2E,
        KEY_A = 0x41
    }
}
