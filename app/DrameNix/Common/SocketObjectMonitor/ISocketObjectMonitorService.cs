// Stands in for ISocketObjectMonitorService, which no part holds: the socket object monitor that the
// gateway hands each received socket object while it is enabled (033's SocketObjectMonitorService).
using MineTra.Contracts.Gateway.Models;

namespace DrameNix.Common.SocketObjectMonitor
{
    public interface ISocketObjectMonitorService
    {
        bool IsEnabled { get; set; }

        void ReceivingSocketObject(SocketObject so);

        void TryOpen();

        void SetFilter(IReflectionFunction filter);
    }
}
