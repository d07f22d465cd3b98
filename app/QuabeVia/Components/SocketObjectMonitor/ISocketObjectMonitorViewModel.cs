/*
 * Declares a monitor view model that receives its service through Init and exposes filter text
 * with a settable validity flag and error description.
 */
using DrameNix.Common.SocketObjectMonitor;

namespace QuabeVia.Components.SocketObjectMonitor
{
    public interface ISocketObjectMonitorViewModel
    {
        ISocketObjectMonitorService MonitorService { get; }

        void Init(ISocketObjectMonitorService monitorService);

        string FilterText { get; set; }

        bool IsFilterInvalid { get; set; }

        string FilterErrorDescription { get; set; }
    }
}
