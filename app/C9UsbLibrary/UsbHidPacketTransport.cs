using C9Logging.Contracts;

namespace C9UsbLibrary
{
    /// <summary>
    /// The HID link: 64-byte reports that start with a report id byte.
    /// </summary>
    public class UsbHidPacketTransport : UsbPacketTransportBase
    {
        public UsbHidPacketTransport(ILogService logService, int vendorId, int productId)
            : base(logService, vendorId, productId)
        {
        }

        public override UsbTransportKind Kind => UsbTransportKind.Hid;
        public override int PacketLength => 65;
        public override bool HasReportIdPrefix => true;
    }
}
