/*
 * Checks that SipService.ResumeConferenceN passes each call's unique identifier together with its
 * own local and remote dialog tags to the Cisco SIP processor. The button store runs the
 * connection request it receives at once with an empty result, so the request completes before the
 * assertion and the processor call is already recorded.
 */
using System.Linq;
using C9CallTypes.Pbx.Connection;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.SipServices.Cisco;
using C9CallTypes.Pbx.Services.ExtensionServices.Models;
using C9CallTypes.Pbx.Services.SipServices;
using DrameNix.Common.DialPadState;
using Xunit;
using Fake = DrameNix.Tests.Pbx.CallManagerTests.Fake;

namespace DrameNix.Tests.Pbx
{
    public class ConferenceResumeTests
    {
        private static ICallModel Call(string id, string localTag, string remoteTag)
        {
            // Only the identifier and the SIP instance with its tags are answered; other members
            // take the proxy's defaults.
            var call = Fake.Of<ICallModel>(out var fake);
            fake.On["get_UniqueCallIdentifier"] = _ => id;
            fake.On["get_ExtendedSipInstances"] = _ => new[] { new ExtendedSipInstance { LocalTag = localTag, RemoteTag = remoteTag } };
            return call;
        }

        [Fact]
        public void ResumingAConferenceSendsEachCallIdWithItsOwnDialogTags()
        {
            var buttonStore = Fake.Of<IButtonStore>(out var store);
            // Executes the C2C request immediately with an empty result and reports it as handled.
            store.On["OnConnectionStrategyInvoke"] = a => { ((C2CConnectionRequest)a[0]).ExecuteResult(new C2CConnectionResult()); return true; };
            var processors = Fake.Of<IProcessorManager>(out var processorFake);
            var cisco = Fake.Of<ICiscoSipProcessor>(out var ciscoFake);
            processorFake.On["get_CiscoProcessor"] = _ => cisco;
            // Only the processor manager and the button store are supplied.
            var sip = new SipService(null, processors, null, null, null, null, buttonStore, null, null);

            // The last two arguments are left at their default values.
            sip.ResumeConferenceN(Call("g1200", "l1", "r1"), Call("g2200", "l2", "r2"), default, default);

            var args = ciscoFake.Calls.Single(c => c.Name == "ResumeConferenceN").Args;
            // The first argument is skipped; the rest must be id, local tag and remote tag for the
            // first call, then the same three for the second.
            Assert.Equal(new object[] { "g1200", "l1", "r1", "g2200", "l2", "r2" }, args.Skip(1));
        }
    }
}
