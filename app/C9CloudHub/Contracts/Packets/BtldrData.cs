namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// The bootloader part of a BootloaderUsbPacket: command, direction, status and 60 data bytes.
    /// </summary>
    public class BtldrData
    {
        public byte bcmd;
        public byte dir;
        public byte status;
        public byte[] data = new byte[Constants.MAX_SIZE_BOOTLOADER_PACKET_DATA];
    }
}
