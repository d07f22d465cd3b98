namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// Registers read through RegistrationInfoUsbPacket.
    /// </summary>
    public enum RegistrationInfoTypes
    {
        FirmwareVersion = 0x01
    }
}
