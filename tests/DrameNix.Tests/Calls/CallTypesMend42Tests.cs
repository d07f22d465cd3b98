using System.Linq;
using C9CallTypes.RingDown.Connection;
using C9CallTypes.RingDown.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Tests.Components;
using MineTra.Contracts;
using Xunit;

namespace DrameNix.Tests.Calls
{
    public class CallTypesMend42Tests
    {
        // A ring-down answered from the toast and answered again on the same device stays the
        // line's connection, so hanging up releases it.
        [Fact]
        public void ARingDownAnsweredTwiceOnItsDeviceIsStillReleasedByHangingUp()
        {
            var store = new ConnectionStore();
            var devices = Fake.Of<IAudioDeviceManager>((n, a) => n switch
            {
                "GetTargetDevice" => AudioDeviceTarget.LeftHandset, "get_PreSelectedDevice" => AudioDeviceTarget.None, _ => null
            });
            var prefs = Fake.Of<IUserPreferenceCacheService>((n, a) => n switch
            {
                "get_General" => new General(), "get_Pbx" => new DrameNix.Common.Components.UserPreferences.Pbx(), _ => null
            });
            var strategy = new RingDownConnectionStrategy(store, devices, prefs);
            var line = Fake.Of<IRingDownViewModel>((n, a) => n switch { "get_C9RefNum" => "rd1", "get_CallType" => CallType.RingDown, _ => null });

            var answered = strategy.Execute(new RingDownConnectionRequest(InvokeSource.User, devices, line, RingDownInvokeMode.AutoAnswer, null, false));
            strategy.Execute(new RingDownConnectionRequest(InvokeSource.User, devices, line, RingDownInvokeMode.AutoAnswer, null, false));
            var hungUp = strategy.Execute(new RingDownConnectionRequest(InvokeSource.Ui, devices, line, RingDownInvokeMode.ReleaseCall, null, false));

            Assert.Same(answered.ToConnect, hungUp.ToRelease.Single());
            Assert.Empty(store.GetAllConnections());
        }
    }
}
