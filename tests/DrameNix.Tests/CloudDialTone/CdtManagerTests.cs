/*
 * Builds a real CdtManager around DispatchProxy fakes and checks how it derives registration from
 * its extensions, when it sends a mute and how it chooses a caller's name. The Manager helper is
 * shared with the other test classes in this folder. It fills the single constructor by parameter
 * type, preferring any service the caller passes, then the gateway, hub and board proxies, and
 * handing back the proxies' Answers so that tests can read the calls made on them.
 */
using System.Linq;
using System.Reflection;
using C9ButtonBoard.Contracts.Services;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.CloudDialTone.Services;
using C9CloudHub.Contracts.Services;
using C9StateMachine;
using DrameNix.Common.Components.Gateway;
using Prism.Events;
using Xunit;
using Answers = DrameNix.Tests.CloudDialTone.CdtTransferConferenceTests.Answers;

namespace DrameNix.Tests.CloudDialTone
{
    public class CdtManagerTests
    {
        /// <summary>
        /// DispatchProxy.Create returns an object that derives from Answers, so the same instance
        /// is both the T the code under test receives and the recorder the test reads.
        /// </summary>
        private static T Make<T>(out Answers answers)
        {
            var proxy = DispatchProxy.Create<T, Answers>();
            // The cast goes through object because T and Answers are unrelated at compile time.
            answers = (Answers)(object)proxy;
            return proxy;
        }

        /// <summary>The manager as its module builds it, with the gateway, the hub, the board, the events and the services given that it touches here.</summary>
        internal static CdtManager Manager(out Answers gateway, out Answers hub, out Answers board, params object[] services)
        {
            var g = Make<IGatewayService>(out gateway);
            var h = Make<ICloudHubService>(out hub);
            var b = Make<IButtonBoardService>(out board);
            // Single throws unless CdtManager has exactly one public constructor.
            var ctor = typeof(CdtManager).GetConstructors().Single();
            return (CdtManager)ctor.Invoke(ctor.GetParameters().Select(p =>
                services.FirstOrDefault(p.ParameterType.IsInstanceOfType)
                ?? (p.ParameterType == typeof(IGatewayService) ? g
                : p.ParameterType == typeof(ICloudHubService) ? h
                : p.ParameterType == typeof(IButtonBoardService) ? b
                : p.ParameterType == typeof(IEventAggregator) ? new EventAggregator()
                : (object)null)).ToArray());
        }

        /// <summary>
        /// Builds an extension that answers as provisioned and not diverted; every other getter
        /// returns null.
        /// </summary>
        private static ICdtExtensionViewModel Extension()
        {
            var ext = Make<ICdtExtensionViewModel>(out var answers);
            answers.Values["get_IsProvisioned"] = true;
            answers.Values["get_DivertStatus"] = false;
            return ext;
        }

        [Fact]
        public void RegistrationStatusFollowsHowManyProvisionedExtensionsAreRegistered()
        {
            var manager = Manager(out _, out var hub, out var board);
            manager.Extensions.Add(Extension());
            manager.Extensions.Add(Extension());
            // With neither of the two provisioned extensions registered, the status is
            // AllUnassigned.
            Assert.Equal(CdtRegistrationStatus.AllUnassigned, manager.RegistrationStatus);

            // Each UpdateRegistry(true) counts one more registered extension: one of two gives
            // Partial, and two of two give Online.
            manager.UpdateRegistry(true);
            Assert.Equal(CdtRegistrationStatus.Partial, manager.RegistrationStatus);
            manager.UpdateRegistry(true);
            Assert.Equal(CdtRegistrationStatus.Online, manager.RegistrationStatus);
            Assert.True(manager.IsRegistered);

            // Two false updates bring the count back to zero, and the status becomes Offline
            // rather than AllUnassigned.
            manager.UpdateRegistry(false);
            manager.UpdateRegistry(false);
            Assert.Equal(CdtRegistrationStatus.Offline, manager.RegistrationStatus);
            Assert.False(manager.IsRegistered);
            // The hub and the board hear of each change of registration once: on, then off.
            Assert.Equal(new object[] { true, false }, hub.Calls("UpdateCdtRegistration"));
            // Four UpdateRegistry calls produce only two board notifications.
            Assert.Equal(new object[] { true, false }, board.Calls("UpdateCdtRegistration"));
        }

        [Fact]
        public void OnlyAConnectedLineIsMutedAndACallersNameFallsBackToTheGivenNames()
        {
            var manager = Manager(out var gateway, out _, out _);
            // The line proxy reports itself as unmuted, so a mute that is sent has to turn muting
            // on.
            var line = Make<ICdtExtensionAppearanceModel>(out var answers);
            answers.Values["get_C9RefNum"] = "CDT_3_1";
            answers.Values["get_IsMuted"] = false;

            // The first toggle happens while the line is in IHold, and the second while it is
            // AllBusy.
            answers.Values["get_State"] = CdtState.IHold;
            manager.ToggleMute(line);
            answers.Values["get_State"] = CdtState.AllBusy;
            manager.ToggleMute(line);
            // Single confirms that the IHold toggle sent no MuteChannel; the AllBusy one sent
            // CDT_3_1 with true.
            Assert.Equal(new object[] { "CDT_3_1", true }, gateway.Invoked.Single(i => i.Item1 == "MuteChannel").Item2);

            // The first non-empty name given wins, and an empty string is skipped in favour of the
            // next one.
            Assert.Equal("Ann", manager.GetContactNameByNumber(null, "Ann", "Bob"));
            Assert.Equal("Bob", manager.GetContactNameByNumber(null, "", "Bob"));
            Assert.Equal("Unknown Caller", manager.GetContactNameByNumber(null, null, null));
        }
    }
}
