using System.Collections.Generic;
using System.Linq;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Tests.Components;
using MineTra.Contracts;
using Prism.Ioc;
using QuabeVia.Components.Settings.AudioDeviceProfile;
using Xunit;

namespace DrameNix.Tests.Settings
{
    public class AudioProfileStrategyTests
    {
        /// <summary>
        /// The custom profile's microphone has no usable device: the strategy sets it to the Windows
        /// default input and output, resets its levels and has the audio device manager show the
        /// notice of both sides set to the default.
        /// </summary>
        [Fact]
        public void AnUnusableMicrophoneFallsBackToTheWindowsDefaultsAndTellsTheUser()
        {
            var manager = Fake.Of<IAudioDeviceManager>();
            var strategy = new CustomAudioProfileStrategy(Fake.Of<ILogService>(), Fake.Of<IApplicationSettingsCacheService>(), Fake.Of<IAudioControl>(),
                Fake.Of<IAudioService>(), Fake.Of<IUserPreferenceCacheService>(), Fake.Of<IUserInfoCacheService>(), Fake.Of<IContainerProvider>(),
                Fake.Of<ICloudHubService>(), Fake.Of<IVdiModeService>(), Fake.Of<ITaskFactory>(), Fake.Of<IGatewayService>(),
                Fake.Of<IAudioProfileService>(), Fake.Of<IDeviceExclusivityService>());
            strategy.Init(Fake.Of<IAudioProfileService>(), manager);
            var other = Fake.Of<IWindowAudioDeviceAdapter>();
            var defaultInput = Fake.Of<IWindowAudioDeviceAdapter>((name, args) => name == "get_IsSystemDefault" ? true : null);
            var defaultOutput = Fake.Of<IWindowAudioDeviceAdapter>((name, args) => name == "get_IsSystemDefault" ? true : null);
            var microphone = Fake.Of<IAudioItem>((name, args) => name == "get_DeviceDestination" ? AudioDeviceTarget.Microphone : null);

            strategy.SyncAudioItem(Fake.Of<IAudioProfile>(), new List<IWindowAudioDeviceAdapter> { other, defaultInput },
                new List<IWindowAudioDeviceAdapter> { other, defaultOutput }, microphone);

            var sets = Fake.CallsOf(microphone).Where(c => c.Name.StartsWith("set_")).Select(c => (c.Name, c.Args[0])).ToList();
            Assert.Equal(new (string, object)[] { ("set_Input", defaultInput), ("set_MicLevel", 80), ("set_BoostLevel", 3), ("set_Output", defaultOutput) }, sets);
            Assert.Contains(Fake.CallsOf(manager), c => c.Name == "DisplaySyncResultNotification" && (SyncResult)c.Args[0] == SyncResult.Mixed);
        }

        /// <summary>
        /// Log off ends exclusive mode, and the exclusivity service tells its listeners it is off
        /// (the mode is set on directly, as turning it on runs on the WPF dispatcher).
        /// </summary>
        [Fact]
        public void LoggingOffInExclusiveModeTellsListenersItIsOff()
        {
            var service = Fake.Build<DeviceExclusivityService>();
            var profiles = Fake.Of<IAudioProfileService>((name, args) => name == "get_AudioProfileStore" ? Fake.Of<IAudioProfileStore>() : null);
            service.RegisterAudioDeviceManager(Fake.Of<IAudioDeviceManager>((name, args) => name == "get_AudioProfileService" ? profiles : null));
            typeof(DeviceExclusivityService).GetProperty(nameof(service.ExclusiveMode)).SetValue(service, true);
            var heard = new List<bool>();
            service.DeviceExclusivityChanged += e => heard.Add(e.ExclusiveModeOn);

            service.OnLogOff();

            Assert.Equal(new[] { false }, heard);
        }
    }
}
