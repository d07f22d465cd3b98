namespace C9MediaAPI
{
    /// <summary>
    /// Data read from a HID device through the media engine, as C9MediaClient raises it.
    /// </summary>
    public delegate void HidDeviceDataHandler(int device, byte[] data);
}
