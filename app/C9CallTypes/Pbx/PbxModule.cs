/*
 * Registers the PBX call-type services with the dependency container when the host loads this
 * module. Every registration maps a concrete class to its interface as a single shared instance.
 * As a result, each consumer resolving one of these interfaces from the container gets the same
 * object and sees the same state. No registration here depends on the order of the others, since
 * the container resolves constructor dependencies when an instance is first requested.
 */
using System.Diagnostics.CodeAnalysis;
using C9CallTypes.Pbx.ActivityRecord;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.CallManager.LineManager;
using C9CallTypes.Pbx.Contracts.Services.CallManager.QosStats;
using C9CallTypes.Pbx.Contracts.Services.DialPadService;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using C9CallTypes.Pbx.Services.CallManager;
using C9CallTypes.Pbx.Services.CallManager.LineManager;
using C9CallTypes.Pbx.Services.CallManager.QosStats;
using C9CallTypes.Pbx.Services.DialPadService;
using C9CallTypes.Pbx.Services.ExtensionServices;
using C9CallTypes.Pbx.Services.HistoryServices;
using C9CallTypes.Pbx.Services.PbxServices;
using C9CallTypes.Pbx.Services.SipServices;
using DalbeDex.Common.Components.Services.DialPlanServices;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Common;
using DrameNix.Common.Components.Extension;

namespace C9CallTypes.Pbx
{
    [ExcludeFromCodeCoverage]
    public class PbxModule : IC9ServiceModule
    {

        /// <summary>
        /// Called by the module host with its container builder. Registrations only take effect
        /// once the builder builds the container.
        /// </summary>
        public void Load(C9DependencyBuilderHost builder)
        {
            // SingleInstance gives one object per container. Services holding state, such as
            // stores, caches and managers, are therefore shared by all code that resolves them
            // rather than copied per consumer.
            builder.RegisterType<PbxRecordingService>().As<IPbxRecordingService>().SingleInstance();
            builder.RegisterType<QosStatsService>().As<IQosStatsService>().SingleInstance();
            builder.RegisterType<CallManager>().As<ICallManager>().SingleInstance();
            builder.RegisterType<DialPlanService>().As<IDialPlanService>().SingleInstance();
            builder.RegisterType<DialPadService>().As<IDialPadService>().SingleInstance();
            builder.RegisterType<CallStore>().As<ICallStore>().SingleInstance();
            builder.RegisterType<SipConfigSettings>().As<ISipConfigSettings>().SingleInstance();
            builder.RegisterType<ExtensionService>().As<IExtensionService>().SingleInstance();
            builder.RegisterType<LineManager>().As<ILineManager>().SingleInstance();
            builder.RegisterType<ContactsRepository>().As<IContactsRepository>().SingleInstance();
            // As a single instance, this cache is the same object for every consumer resolved from
            // this container, so an update saved through it is seen by all of them.
            builder.RegisterType<ExtensionInfoCacheService>().As<IExtensionInfoCacheService>().SingleInstance();
            builder.RegisterType<SipService>().As<ISipService>().SingleInstance();
            builder.RegisterType<ProcessorManager>().As<IProcessorManager>().SingleInstance();
            builder.RegisterType<IdleClock>().As<IIdleClock>().SingleInstance();
            builder.RegisterType<PbxDeviceValidator>().As<IPbxDeviceValidator>().SingleInstance();
            builder.RegisterType<PbxErrorService>().As<IPbxErrorService>().SingleInstance();
            builder.RegisterType<CallProgressService>().As<ICallProgressService>().SingleInstance();
            builder.RegisterType<LineAttributeService>().As<ILineAttributeService>().SingleInstance();
            builder.RegisterType<PbxCallHistoryService>().As<IPbxCallHistoryService>().SingleInstance();
            builder.RegisterType<DialPadService>().As<IDialPadService>().SingleInstance();
            builder.RegisterType<FlyoutManager>().As<IFlyoutManager>().SingleInstance();

        }

    }
}
