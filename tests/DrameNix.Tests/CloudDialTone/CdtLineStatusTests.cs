/*
 * Checks two pure helpers used for a line's outward face: CdtStateToCdtCtiState, which maps a line
 * state to the state reported for remote control and depends on the state machine, and
 * ButtonContentString, which picks the text shown on a line button.
 */
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Utility;
using C9StateMachine;
using Xunit;

namespace DrameNix.Tests.CloudDialTone
{
    public class CdtLineStatusTests
    {
        [Fact]
        public void RemoteControlSeesHoldsAsBusyAndBoxOnCallsAsAllBusy()
        {
            // Holds on this side are reported as AllBusy, holds on the far side as UBusy.
            Assert.Equal(CdtState.AllBusy, CdtState.IHold.CdtStateToCdtCtiState(CloudDialToneStateMachine.Normal));
            // ITransferHold on the Leg1Supervisor machine maps the same way as IHold on Normal.
            Assert.Equal(CdtState.AllBusy, CdtState.ITransferHold.CdtStateToCdtCtiState(CloudDialToneStateMachine.Leg1Supervisor));
            Assert.Equal(CdtState.UBusy, CdtState.UConferenceHold.CdtStateToCdtCtiState(CloudDialToneStateMachine.Normal));
            // States that are not holds, such as IRing, pass through unchanged on Normal.
            Assert.Equal(CdtState.IRing, CdtState.IRing.CdtStateToCdtCtiState(CloudDialToneStateMachine.Normal));

            // In box-on every call state is AllBusy; dialling, idle and offline pass as they are.
            Assert.Equal(CdtState.AllBusy, CdtState.IRing.CdtStateToCdtCtiState(CloudDialToneStateMachine.BoxOn));
            Assert.Equal(CdtState.Initiated, CdtState.Initiated.CdtStateToCdtCtiState(CloudDialToneStateMachine.BoxOn));
            Assert.Equal(CdtState.Idle, CdtState.Idle.CdtStateToCdtCtiState(CloudDialToneStateMachine.BoxOn));
        }

        [Theory]
        [InlineData("Ann Lee", "0207", "4001", true, "Private")]
        [InlineData("Ann Lee", "0207", "4001", false, "Ann Lee")]
        [InlineData("UNKNOWN caller", "0207", "4001", false, "0207")]
        [InlineData(null, "", "4001", false, "4001")]
        public void LineButtonShowsPrivacyThenNameThenNumberThenExtension(string name, string number, string extension, bool peerPrivate, string shown)
        {
            Assert.Equal(shown, CdtExtensions.ButtonContentString(name, number, extension, peerPrivate));
        }
    }
}
