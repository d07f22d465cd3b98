/*
 * Builds the gateway's VDI and device pieces directly on fakes and checks their decisions. Vdi
 * makes a VdiModeService whose settings cache answers a stored VDI mode and whose app settings
 * answer the minimum and maximum RPC ports, so one helper drives both the mode tests and the port
 * tests. The other tests use static members, a bare RpcEventGateway or an
 * IniOverrideApplicationSettingsFileService, with no engine running.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Concurrency;
using DrameNix.Contracts;
using DrameNix.Tests.Components;
using MineTra.Components.Gateway;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using Prism.Events;
using Xunit;

namespace DrameNix.Tests.Media
{
    // The gateway's VDI mode decision as the splash screen runs it, and the gateway's device mapping.
    public class GatewayTests
    {
        /// <summary>
        /// The app settings fake answers minPort only for TempMinRpcPort and maxPort for every
        /// other setting, and a null port leaves that setting unset.
        /// </summary>
        private static VdiModeService Vdi(int storedMode, int? minPort = null, int? maxPort = null) =>
            new VdiModeService(Fake.Of<ILogService>(),
                Fake.Of<IApplicationSettingsCacheService>((n, a) => n == "get_TempVdimode" ? storedMode : null),
                Fake.Of<IEventAggregator>(), Fake.Of<ITaskFactory>(),
                Fake.Of<IAppSettingsService>((n, a) => (IntegerAppSetting)a[0] == IntegerAppSetting.TempMinRpcPort ? minPort : maxPort));

        // A stored forced non-VDI mode, or a mode the service does not probe, is taken as native
        // without touching the virtual channel; the settings then need no VDI override file.
        [Theory]
        [InlineData((int)VdiMode.ForceNoneVdi)]
        [InlineData((int)VdiMode.VdiWorkFromHome)]
        public void AStoredModeWithoutProbingIsNativeAndIsSetOnce(int storedMode)
        {
            var service = Vdi(storedMode);
            var settings = new IniOverrideApplicationSettingsFileService(Fake.Of<ILogService>());

            // The first call decides the mode and returns true; the repeat call at the end returns
            // false because the mode is already set.
            Assert.True(service.EstablishVdiMode());
            settings.InitVdiMode(service.VdiMode, service.UseRpcProxy);

            Assert.Equal(VdiMode.NoneVdi, service.VdiMode);
            Assert.False(service.IsVdi);
            Assert.Equal(0, service.UseRpcProxy);
            Assert.True(service.SupportedOnMediaServiceVersion("99.0.0.0"));
            Assert.Equal(OverrideMode.NotRequired, settings.OverrideMode);
            Assert.False(service.EstablishVdiMode());
        }

        // The engine's volume tables have 31 steps (0-30): a step past the last is refused where it
        // is asked, before it is queued for the engine.
        [Fact]
        public void AChannelVolumePastTheLastStepIsRefused()
        {
            var gateway = new RpcEventGateway(Fake.Of<ILogService>(), Fake.Of<IC9RpcClient>(), Fake.Of<ITaskFactory>(), Fake.Of<IVdiModeService>(), Fake.Of<IApplicationSettingsCacheService>());

            // The table's length is the smallest step out of range, one past the last index.
            Assert.Throws<System.ArgumentOutOfRangeException>(() => gateway.SetChannelOutputVolume("rDN-1", RpcEventGateway.LogarithmicScale.Length));
        }

        [Fact]
        public void TheInOfficeVdiModeTakesTheOverrideFile()
        {
            var settings = new IniOverrideApplicationSettingsFileService(Fake.Of<ILogService>());
            // VdiWio with the RPC proxy flag at 1 is the mode that needs the override file.
            settings.InitVdiMode(VdiMode.VdiWio, 1);
            Assert.Equal(OverrideMode.Required, settings.OverrideMode);
        }

        /// <summary>
        /// With both ports unset, the default 50051 is used; equal ports give that port; a minimum
        /// above the maximum falls back to the default.
        /// </summary>
        [Theory]
        [InlineData(null, null, 50051)]
        [InlineData(50060, 50060, 50060)]
        [InlineData(50060, 50050, 50051)]
        public void TheRpcPortIsTheSettingsPortElseTheDefault(int? min, int? max, int port)
        {
            Assert.Equal(port, Vdi(0, min, max).GetRpcPort());
        }

        [Fact]
        public void TheRpcPortIsDrawnFromTheMinimumUpToBelowTheMaximum()
        {
            // The assertion allows 50100 to 50109, so the maximum itself is excluded from the
            // draw.
            var port = Vdi(0, 50100, 50110).GetRpcPort();
            Assert.InRange(port, 50100, 50109);
        }

        // The engine's socket object message, as the gateway and the socket object log reader parse it.
        [Fact]
        public void ASocketObjectIsReadFromTheEngineMessageAndOneWithoutCallsIsNone()
        {
            // The first array element carries the socket fields and a second element with a users
            // list follows; the second message has no such element and parses to null.
            var so = GatewayService.Parse("[{\"soName\":\"rDN-1\",\"stat\":2,\"deviceFailureFlag\":3,\"globalMicMuteUsers\":[\"ann\"]},{\"users\":[]}]");

            Assert.Equal("rDN-1", so.SoName);
            Assert.Equal(2, so.Stat);
            // deviceFailureFlag 3 is read as a flags value that combines MicInputError and
            // MicOutputError.
            Assert.Equal(DeviceFailureFlag.MicInputError | DeviceFailureFlag.MicOutputError, so.DeviceFailureFlag);
            Assert.Equal(new[] { "ann" }, so.GlobalMicMuteUsers);
            Assert.Empty(so.GlobalHsMuteUsers);
            Assert.Null(GatewayService.Parse("[{\"soName\":\"rDN-1\"}]"));
        }

        [Fact]
        public void EngineDevicesMapToTheProfileDevicesAndTargets()
        {
            // GetSettingsDeviceString reads these getters: the primary profile device gives the
            // speaker output, left and right give the handset outputs, and a raw device gives an
            // empty string.
            var profile = Fake.Of<IAudioProfile>((n, a) => n switch
            {
                "get_SpeakerOutputDevice" => "Speakers",
                "get_HandsetOutputDevice" => "Left handset",
                "get_HandsetRightOutputDevice" => "Right handset",
                _ => null
            });

            Assert.Equal("Speakers", profile.GetSettingsDeviceString(WebRtcEngineDevice.AudioProfilePrimary));
            Assert.Equal("Left handset", profile.GetSettingsDeviceString(WebRtcEngineDevice.AudioProfileLeft));
            Assert.Equal("Right handset", profile.GetSettingsDeviceString(WebRtcEngineDevice.AudioProfileRight));
            Assert.Equal(string.Empty, profile.GetSettingsDeviceString(WebRtcEngineDevice.RawPrimary));
            // Devices on either side map to the matching handset target, whether they are DM or
            // audio-profile devices.
            Assert.Equal(AudioDeviceTarget.LeftHandset, WebRtcEngineDevice.DMLeft.ToAudioDeviceTarget());
            Assert.Equal(AudioDeviceTarget.RightHandset, WebRtcEngineDevice.AudioProfileRight.ToAudioDeviceTarget());
        }

        [Fact]
        public void AnUnknownDevicePolicyLeavesThePrimaryAloneAndTheHandsetsUnrestricted()
        {
            // A recognised value such as 1 gives KeepOnFirstUsage for the speaker, while the
            // unrecognised value 9 depends on the target: DoNothing for kBttn, DoNotRestrict for
            // the speaker.
            Assert.Equal(AudioDevicePolicy.KeepOnFirstUsage, AudioHelper.GetAudioDevicePolicy(AudioDeviceTarget.kSpeaker, 1));
            Assert.Equal(AudioDevicePolicy.DoNothing, AudioHelper.GetAudioDevicePolicy(AudioDeviceTarget.kBttn, 9));
            Assert.Equal(AudioDevicePolicy.DoNotRestrict, AudioHelper.GetAudioDevicePolicy(AudioDeviceTarget.kSpeaker, 9));
        }
    }
}
