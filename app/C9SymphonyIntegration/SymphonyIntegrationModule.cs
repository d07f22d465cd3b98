/*
 * Registers the pipe server, request receiver, cache and integration manager as single instances,
 * so every consumer receives the same shared object of each.
 */
using C9NamedPipe;
using DrameNix.Common;

namespace C9SymphonyIntegration
{
    public class SymphonyIntegrationModule : IC9ServiceModule
    {
        public void Load(C9DependencyBuilderHost builder)
        {
            builder.RegisterType<NamedPipeServer>().As<INamedPipeServer>().SingleInstance();
            builder.RegisterType<SymphonyNamedPipeReceiver>().As<ISymphonyNamedPipeReceiver>().SingleInstance();
            builder.RegisterType<SymphonyCache>().As<ISymphonyCache>().SingleInstance();
            builder.RegisterType<SymphonyIntegrationManager>().As<ISymphonyIntegrationManager>().SingleInstance();
        }
    }
}
