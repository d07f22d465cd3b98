/*
 * Registers CallHistoryRedialService as the one shared ICallHistoryRedialService instance when the
 * host loads this module.
 */
using DrameNix.Common;
using DrameNix.Common.Components.CallHistory;

namespace QuabeVia.Components.CallHistory
{
    public class CallHistoryModule : IC9ServiceModule
    {
        public void Load(C9DependencyBuilderHost builder)
        {
            builder.RegisterType<CallHistoryRedialService>()
                .As<ICallHistoryRedialService>()
                .SingleInstance();
        }
    }
}
