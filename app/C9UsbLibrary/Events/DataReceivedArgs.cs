using System;

namespace C9UsbLibrary.Events
{
    /// <summary>
    /// One input report read from a USB device, as the device sent it.
    /// </summary>
    public class DataReceivedArgs : EventArgs
    {
        public DataReceivedArgs(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }
    }
}
