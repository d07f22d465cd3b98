/*
 * Declares a handler with the same arguments as the listener's HID device callback.
 */
namespace MineTra.Contracts
{
    public delegate void HidDeviceDataEvent(int device, byte[] data);
}
