// Stands in for ISymphonyNamedPipeClient of the C9NamedPipe library, which no part holds: what the
// pipe server tells the one who started it (SymphonyIntegrationManager).
using System;
using C9LocalController.Protocol;

namespace C9NamedPipe
{
    public interface ISymphonyNamedPipeClient
    {
        void NotifyConnected();
        void NotifyMessage(Request request);
        void NotifyError(Exception ex);
        void NotifyDisconnected();
    }
}
