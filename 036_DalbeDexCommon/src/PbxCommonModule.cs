/*
 * Registers the PBX call services with the dependency builder when the module is loaded.
 * Recording, QoS statistics, call manager, dial plan, dial pad and call store are each bound to
 * their interface and marked SingleInstance.
 */
using MineTra.Components.Gateway;
using DalbeDex.Common.Components.CallManager;
using DalbeDex.Common.Components.CallManager.PbxRecording;
using DalbeDex.Common.Components.CallManager.QosStats;
using DalbeDex.Common.Components.Services.DialPadService;
using DalbeDex.Common.Components.Services.DialPlanServices;
using DrameNix.Common;
using System.Diagnostics.CodeAnalysis;

namespace DalbeDex.Common
{
    /// <summary>
    /// The attribute keeps this registration-only class out of code coverage results.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class PbxCommonModule : IC9ServiceModule
    {
        public void Load(C9DependencyBuilderHost builder)
        {
            builder.RegisterType<PbxRecordingService>()
                .As<IPbxRecordingService>()
                .SingleInstance();

            builder.RegisterType<QosStatsService>()
                .As<IQosStatsService>()
                .SingleInstance();

            builder.RegisterType<CallManager>()
                .As<ICallManager>()
                .SingleInstance();

            builder.RegisterType<DialPlanService>()
                .As<IDialPlanService>()
                .SingleInstance();

            builder.RegisterType<DialPadService>()
                .As<IDialPadService>()
                .SingleInstance();

            builder.RegisterType<CallStore>()
                .As<ICallStore>()
                .SingleInstance();
        }
    }
}
