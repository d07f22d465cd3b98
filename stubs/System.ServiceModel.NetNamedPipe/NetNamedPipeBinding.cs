// Stands in for the System.ServiceModel.NetNamedPipe package, with only what the parts name: the
// named-pipe binding and its security mode. The client libraries served here hold no named-pipe
// transport, so a channel over this binding cannot be built: building one throws
// PlatformNotSupportedException, which the callers' proxies catch like any failed call.
using System.ServiceModel.Channels;

namespace System.ServiceModel
{
    public enum NetNamedPipeSecurityMode
    {
        None,
        Transport
    }

    public class NetNamedPipeBinding : Binding
    {
        public NetNamedPipeBinding(NetNamedPipeSecurityMode securityMode)
        {
            SecurityMode = securityMode;
        }

        public NetNamedPipeSecurityMode SecurityMode { get; }

        public override string Scheme => "net.pipe";

        public override BindingElementCollection CreateBindingElements()
        {
            throw new PlatformNotSupportedException("No named-pipe transport in this build.");
        }
    }
}
