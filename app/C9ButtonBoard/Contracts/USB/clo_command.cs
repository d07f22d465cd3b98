// Stands in for the command codes of the USB button board packets that the code names.
namespace C9ButtonBoard.Contracts.USB
{
    public enum clo_command
    {
        CLO_COMMAND_SET_TICKER = UsbConstants.CLO_PACKET_TICKER
    }
}
