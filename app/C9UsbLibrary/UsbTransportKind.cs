namespace C9UsbLibrary
{
    /// <summary>
    /// The kind of link a packet transport uses to reach the device.
    /// </summary>
    public enum UsbTransportKind
    {
        Unknown,
        WinUsbBulk,
        Hid
    }
}
