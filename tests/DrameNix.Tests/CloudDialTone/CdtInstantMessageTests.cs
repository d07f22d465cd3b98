/*
 * Checks the JSON that outgoing cloud dial-tone instant messages produce, and the InstantMessage
 * predicates that sort incoming replies by their im name or conference action.
 */
using C9CallTypes.CloudDialTone.Services.Json;
using DrameNix.Common.Components.Gateway.InstantMessage;
using MineTra.Contracts.Gateway.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DrameNix.Tests.CloudDialTone
{
    public class CdtInstantMessageTests
    {
        [Fact]
        public void LockRequestGoesOutUnderThePeerNamesAndItsConfirmationIsRecognised()
        {
            // The message goes through its own ToJson and is parsed back, so the asserts see the
            // property names as sent.
            var json = JObject.Parse(new LockAppearance
            {
                Im = InstantMessage.LockAppearanceRequestIm,
                VcName = "CDT_12_1",
                Ref = "CDT_0123",
                LockRequestTimeSec = 5,
                Reason = "Redial",
                Note = "Desk A"
            }.ToJson());

            Assert.Equal("lockAppearance", (string)json["im"]);
            Assert.Equal("CDT_12_1", (string)json["vc_name"]);
            Assert.Equal("CDT_0123", (string)json["ref"]);
            Assert.Equal(5, (int)json["lockRequestTimeSec"]);
            Assert.Equal("Redial", (string)json["reason"]);
            Assert.Equal("Desk A", (string)json["note"]);

            // The reply names the lock message in any letter case.
            Assert.True(new InstantMessage { Im = "LOCKMESSAGE", Ref = "CDT_0123" }.IsAppearanceConfirmation());
            Assert.False(new InstantMessage { Im = "lockAppearance", Ref = "CDT_0123" }.IsAppearanceConfirmation());
        }

        /// <summary>
        /// The row "Start" gives none while "start" gives conference, so conference actions are
        /// matched case-sensitively.
        /// </summary>
        [Theory]
        [InlineData("start", "conference")]
        [InlineData("connectsfu", "sfu")]
        [InlineData("connectmeeting", "unsupervised")]
        [InlineData("disconnect", "split")]
        [InlineData("disconnectsfu", "split")]
        [InlineData("Start", "none")]
        public void ConferenceRepliesAreToldApartByTheirAction(string action, string expected)
        {
            var msg = new InstantMessage { Ref = "CDT_1", CdtConferenceAction = action };

            // Split is tested first, so disconnect and disconnectsfu are classed as split whatever
            // the later predicates would say.
            var kind = msg.IsSplitLegTwo() ? "split"
                : msg.IsConferenceConfirmation() ? "conference"
                : msg.IsConferenceSfuConfirmation() ? "sfu"
                : msg.IsUnsupervisedConferenceConfirmation() ? "unsupervised"
                : "none";

            Assert.Equal(expected, kind);
            // None of these conference actions counts as a transfer confirmation.
            Assert.False(msg.IsTransferConfirmation());
        }

        [Fact]
        public void ToneRequestsCarryTheirFixedActionAndCleanedDigits()
        {
            var tone = JObject.Parse(new ConferencePlayTone { Ref = "CDT_2", FileName = "beep.wav" }.ToJson());
            Assert.Equal("playTone", (string)tone["cdt_conference_action"]);
            // Volume serialises as 0 when it is left unset, and the action is always playTone.
            Assert.Equal(0d, (double)tone["volume"]);

            // SendDtmfDigits is serialised with JObject.FromObject, and its digits lose the
            // hyphen, so "12-34" becomes "1234".
            var dtmf = JObject.FromObject(new SendDtmfDigits("CDT_12_1", "12-34"));
            Assert.Equal("dtmf", (string)dtmf["type"]);
            Assert.Equal("1234", (string)dtmf["digits"]);
        }
    }
}
