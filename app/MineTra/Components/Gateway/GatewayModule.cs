/*
 * Registers the gateway services as single instances in the container. GatewayService is
 * registered once as a concrete singleton, and both IGatewayService and IAudioControl resolve
 * through factories to that same object, so the two interfaces share one instance and one state.
 * Two IEventGateway implementations are registered under the GatewayType names, and
 * EventGatewayFactory resolves one by name depending on the VDI mode.
 */
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.Gateway;
using Prism.Ioc;
using Prism.Unity;
using Unity;
using Unity.Lifetime;

namespace MineTra.Components.Gateway
{
    public class GatewayModule : IC9ServiceModule
    {
        public void Load(C9DependencyBuilderHost builder)
        {
            builder.RegisterType<AesUtilities>().As<IAesUtilities>().SingleInstance();
            builder.RegisterType<AudioService>().As<IAudioService>().SingleInstance();
            builder.RegisterType<C9TranscodeService>().As<IC9TranscodeService>().SingleInstance();
            builder.RegisterType<gRpc.C9RpcClient>().As<IC9RpcClient>().SingleInstance();
            builder.ContainerRegistry.GetContainer().RegisterType<GatewayService>(new SingletonLifetimeManager());
            // The factory forwards to the concrete GatewayService registration, so each interface
            // gets that singleton rather than a separate instance of its own.
            builder.ContainerRegistry.GetContainer().RegisterFactory<IGatewayService>((c) => c.Resolve<GatewayService>());
            builder.ContainerRegistry.GetContainer().RegisterFactory<IAudioControl>((c) => c.Resolve<GatewayService>());
            builder.RegisterType<EventGatewayFactory>().As<IEventGatewayFactory>().SingleInstance();
            builder.RegisterType<VdiModeService>().As<IVdiModeService>().SingleInstance();

            // These names must match the GatewayType strings that EventGatewayFactory.Initialize
            // passes to Resolve, or the lookup fails.
            builder.ContainerRegistry.RegisterSingleton<IEventGateway, RpcEventGateway>(GatewayType.Rpc.ToString());
            builder.ContainerRegistry.RegisterSingleton<IEventGateway, DllEventGateway>(GatewayType.Native.ToString());
        }
    }
}
