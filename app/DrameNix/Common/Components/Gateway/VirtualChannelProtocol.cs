// Stands in for the virtual channel's protocol values, which no part holds; written from the VDI
// mode service (015), which compares VdiVirtualChannel.GetActiveProtocol with Direct. Direct is 1,
// the protocol on which the channels (CtxVirtualChannel, RdpVirtualChannel) open.
namespace DrameNix.Common.Components.Gateway
{
    public enum VirtualChannelProtocol
    {
        Direct = 1
    }
}
