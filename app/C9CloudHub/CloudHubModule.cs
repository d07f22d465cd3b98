/*
 * Maps nine concrete hub types to their contract interfaces in one dependency builder, so code
 * that asks for an interface receives the registered implementation. Every registration is marked
 * single-instance, meaning one shared object per container built from this builder.
 */
using C9CloudHub.Audio;
using C9CloudHub.Contracts.Audio;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Modes;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Device;
using C9CloudHub.Elements;
using C9CloudHub.Modes;
using C9CloudHub.Services;
using DrameNix.Common;

namespace C9CloudHub
{
	public class CloudHubModule : IC9ServiceModule
	{
		public void Load(C9DependencyBuilderHost builder)
		{
			// Because of SingleInstance, state held by any of these objects, such as the queue
			// created by the queue service, is shared by every consumer that resolves the
			// interface.
			builder.RegisterType<CloudHubUpgradeTracker>().As<ICloudHubUpgradeTracker>().SingleInstance();
			builder.RegisterType<CloudHubService>().As<ICloudHubService>().SingleInstance();
			builder.RegisterType<CloudHubModeFactory>().As<ICloudHubModeFactory>().SingleInstance();
			builder.RegisterType<CloudHubStorage>().As<ICloudHubStorage>().SingleInstance();
			builder.RegisterType<CloudHubQueueService>().As<ICloudHubQueueService>().SingleInstance();
			builder.RegisterType<CloudHubSettingsService>().As<ICloudHubSettingsService>().SingleInstance();
			builder.RegisterType<CloudHubDeviceControllerFactory>().As<ICloudHubDeviceControllerFactory>().SingleInstance();
			builder.RegisterType<CloudHubCacheGenerator>().As<ICloudHubCacheGenerator>().SingleInstance();
			builder.RegisterType<CloudHubDeviceService>().As<ICloudHubDeviceService>().SingleInstance();
		}
	}
}
