using System;

namespace DrameNix.Common.Pbx
{
    /// <summary>
    /// One bit per transport, so several can be combined.
    /// </summary>
    [Flags]
    public enum SignallingTransportType
    {
        eTransportUDP = 1,
        eTransportTCP = 1 << 1,
        eTransportTLSv1 = 1 << 2,
        eTransportSSLv23 = 1 << 3,

        // Members below are added from the callers: the same transports under their other names.
        SIP_TRANSPORT_UDP = eTransportUDP,
        SIP_TRANSPORT_TCP = eTransportTCP,
        SIP_TRANSPORT_TLS = eTransportTLSv1
    }
}
