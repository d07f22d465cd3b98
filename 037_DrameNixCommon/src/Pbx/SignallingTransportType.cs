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
        eTransportSSLv23 = 1 << 3
    }
}
