using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using C9CallTypes.CloudDialTone;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Services;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.FunctionKeys;
using MineTra.Contracts.Gateway.Models;
using Prism.Events;
using QuabeVia.Components.DialBoard;
using QuabeVia.Components.DialBoard.SoParsing;
using Xunit;
using Fake = DrameNix.Tests.Pbx.CallManagerTests.Fake;

namespace DrameNix.Tests.DialBoard
{
    public class MainViewModelTests
    {
        // A class built as the modules register it: the given services, and a fake of each other
        // service it takes; none for those that name WPF types.
        private static T Make<T>(params object[] given) =>
            (T)Activator.CreateInstance(typeof(T), typeof(T).GetConstructors()[0].GetParameters().Select(p => given.FirstOrDefault(p.ParameterType.IsInstanceOfType) ?? Faked(p.ParameterType)).ToArray());

        private static object Faked(Type type)
        {
            try { return type.IsInterface ? DispatchProxy.Create(type, typeof(Fake)) : null; }
            catch (FileNotFoundException) { return null; }
        }

        // The main view model as DialPadModuleWpf registers it, on the program's event aggregator.
        internal static MainViewModel Main(params object[] services) => Make<MainViewModel>(services.Append(new EventAggregator()).ToArray());

        // An SO for a second appearance of a line that is not registered: the parsing service sets
        // the appearance's device and mute from the user's session and keeps the SO for the line's
        // registration (the state transition itself fills the line's presence on the WPF
        // dispatcher, which does not run here).
        [Fact]
        public void AnSoForACdtLineReachesItsParsingServiceAndChangesTheLine()
        {
            var extension = Fake.Of<ICdtExtensionViewModel>(out var extensionFake);
            extensionFake.On["get_IsProvisioned"] = _ => true;
            var line = Make<CdtExtensionAppearanceModel>(extension, new DrariRia.Dto.CdtAppearance { C9RefNum = "cDt17" }, 2);
            extensionFake.On["get_Appearances"] = _ => new[] { line };
            var cdt = Fake.Of<ICdtManager>(out var cdtFake);
            cdtFake.On["get_Extensions"] = _ => new List<ICdtExtensionViewModel> { extension };
            var user = Fake.Of<IUserInfoCacheService>(out var userFake);
            userFake.On["get_Value"] = _ => new UserInfo { UserName = "me" };
            var gateway = Fake.Of<IGatewayService>(out var gatewayFake);
            Main(gateway, cdt, Make<SoParsingServiceLocator>(user));
            var so = new SocketObject { SoName = "cDt17", Sessions = new[] { new Session { Unamef = "me", Mic = "on", Dev = "lhs", Mute = "on" } } };

            gatewayFake.Raise(nameof(IGatewayService.SoUpdated), gateway, new SoUpdatedEventArgs { SocketObject = so });

            Assert.True(line.IsMuted);
            Assert.Equal(MineTra.Contracts.AudioDeviceTarget.LeftHandset, line.AudioDeviceType);
            Assert.Same(so, line.LastReceivedSo);
        }

        // The Silence All key's mute (its press, whose hub branch names the WPF dispatcher, does not
        // run here) mutes the master volume and lights the key; a second one unmutes and puts it out.
        [Fact]
        public void TheSilenceAllKeyMutesTheMasterVolumeAndLightsItself()
        {
            var keys = Fake.Of<IFunctionKeyService>(out var keysFake);
            MainViewModel main = null;
            var functions = Make<FunctionService>(new Lazy<C9CloudHub.Contracts.Services.IMasterVolumeController>(() => main));
            var audio = Fake.Of<DrameNix.Common.Components.Audio.IAudioDeviceManager>();
            ((Fake)(object)audio.AudioProfileService.AudioProfileStore.SelectedAudioProfile).On["get_SpeakerOutputDevice"] = _ => "speaker";
            main = Main(keys, functions, audio);

            functions.ToggleGlobalMute();
            Assert.True(main.IsMasterMuted);
            Assert.Equal(new object[] { MappedFunctionKey.SilenceAll, FunctionState.On }, keysFake.Calls.Last(c => c.Name == nameof(IFunctionKeyService.UpdateFunctionKeyState)).Args);

            functions.ToggleGlobalMute();
            Assert.False(main.IsMasterMuted);
            Assert.Equal(new object[] { MappedFunctionKey.SilenceAll, FunctionState.Off }, keysFake.Calls.Last(c => c.Name == nameof(IFunctionKeyService.UpdateFunctionKeyState)).Args);
        }
    }
}
