/*
 * Registers the audio device, device volume, audio profile and neighbor service implementations
 * with the dependency builder. Each is bound to its interface as a single shared instance, so
 * every consumer that resolves one of these interfaces gets the same object.
 */
using DrameNix.Common;
using DrameNix.Common.Components.Audio;

namespace QuabeVia.Components.Settings
{
    public class SettingsModule : IC9ServiceModule
    {
        public void Load(C9DependencyBuilderHost builder)
        {
            builder.RegisterType<AudioWizardNew.AudioDeviceManager>().As<IAudioDeviceManager>().SingleInstance();
            builder.RegisterType<AudioWizardNew.AudioDeviceVolumeService>().As<IAudioDeviceVolumeService>().SingleInstance();
            // The device manager is bound to an interface from the same namespace as the
            // implementation, not to one from the common audio namespace.
            builder.RegisterType<AudioWizardNew.C9DeviceManager>().As<AudioWizardNew.IC9DeviceManager>().SingleInstance();
            builder.RegisterType<AudioDeviceProfile.AudioProfileService>().As<IAudioProfileService>().SingleInstance();
            builder.RegisterType<AudioDeviceProfile.AudioProfileStore>().As<IAudioProfileStore>().SingleInstance();
            builder.RegisterType<Neighbor.DynamicNeighborService>().As<Neighbor.IDynamicNeighborService>().SingleInstance();
        }
    }
}
