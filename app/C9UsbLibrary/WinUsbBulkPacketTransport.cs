using C9Logging.Contracts;

namespace C9UsbLibrary
{
    /// <summary>
    /// The bulk link: 64-byte packets with no report id.
    /// </summary>
    public class WinUsbBulkPacketTransport : UsbPacketTransportBase
    {
        public WinUsbBulkPacketTransport(ILogService logService, int vendorId, int productId)
            : base(logService, vendorId, productId)
        {
        }

        public override UsbTransportKind Kind => UsbTransportKind.WinUsbBulk;
        public override int PacketLength => 64;
        public override bool HasReportIdPrefix => false;
    }
}
