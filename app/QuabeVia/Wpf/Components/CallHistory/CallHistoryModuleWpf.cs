/*
 * Registers the call history service and view model behind their interfaces, both marked
 * SingleInstance, and registers the call history view under its own concrete type only.
 */
using DrameNix.Common;
using DrameNix.Common.Components.CallHistory;
using QuabeVia.Components.CallHistory;

namespace QuabeVia.Wpf.Components.CallHistory
{
    public class CallHistoryModuleWpf : IC9ServiceModule
    {
        public void Load(C9DependencyBuilderHost builder)
        {
            builder.RegisterType<CallHistoryService>().As<ICallHistoryService>().SingleInstance();
            builder.RegisterType<CallHistoryViewModel>().As<ICallHistoryViewModel>().SingleInstance();
            builder.RegisterType<CallHistoryView>();
        }
    }
}
