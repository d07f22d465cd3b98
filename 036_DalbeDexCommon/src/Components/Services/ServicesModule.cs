/*
 * Binds each concrete service in this component to its interface on a dependency builder and marks
 * every binding as a single instance, so all consumers that resolve the same interface share one
 * object. That sharing matters for services that keep state between calls, such as the processors
 * ProcessorManager builds in Setup and the device-change subscription PbxDeviceValidator adds in
 * Setup.
 */
using System.Diagnostics.CodeAnalysis;
using DalbeDex.Common.Components.CallManager.LineManager;
using DalbeDex.Common.Components.Services.DialPlanServices;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DalbeDex.Common.Components.Services.ExtensionServices;
using DalbeDex.Common.Components.Services.HistoryServices;
using DalbeDex.Common.Components.Services.PbxServices;
using DalbeDex.Common.Components.Services.SipServices;
using DrameNix.Common;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Pbx;

namespace DalbeDex.Common.Components.Services
{
    /// <summary>
    /// Keeps this wiring class out of code coverage figures.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ServicesModule : IC9ServiceModule
    {
        /// <summary>
        /// Called with the builder before anything is resolved. Each line uses the same
        /// RegisterType, As, SingleInstance chain, so a new service is added by copying that
        /// pattern.
        /// </summary>
        public void Load(C9DependencyBuilderHost builder)
        {
            builder.RegisterType<SipConfigSettings>().As<ISipConfigSettings>().SingleInstance();
            builder.RegisterType<ExtensionService>().As<IExtensionService>().SingleInstance();
            builder.RegisterType<LineManager>().As<ILineManager>().SingleInstance();
            builder.RegisterType<ContactsRepository>().As<IContactsRepository>().SingleInstance();
            builder.RegisterType<OutlookService>().As<IOutlookService>().SingleInstance();
            builder.RegisterType<ExtensionInfoCacheService>().As<IExtensionInfoCacheService>().SingleInstance();
            builder.RegisterType<SipService>().As<ISipService>().SingleInstance();
            builder.RegisterType<ProcessorManager>().As<IProcessorManager>().SingleInstance();
            builder.RegisterType<IdleClock>().As<IIdleClock>().SingleInstance();
            builder.RegisterType<FlyoutManager>().As<IFlyoutManager>().SingleInstance();            
            builder.RegisterType<PbxDeviceValidator>().As<IPbxDeviceValidator>().SingleInstance();
            builder.RegisterType<PbxErrorService>().As<IPbxErrorService>().SingleInstance();
            builder.RegisterType<CallProgressService>().As<ICallProgressService>().SingleInstance();
            builder.RegisterType<LineAttributeService>().As<ILineAttributeService>().SingleInstance();
            builder.RegisterType<PbxCallHistoryService>().As<IPbxCallHistoryService>().SingleInstance();
        }
    }
}
