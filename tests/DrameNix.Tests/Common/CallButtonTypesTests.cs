/*
 * Checks how CallButtonTypes reads a button reference number. The prefix picks a nullable call
 * type and the prefix string, and the call type picks the media engine's recording type. Prefix
 * matching is case sensitive, an unknown prefix gives null, and a null reference number throws.
 */
using System;
using DrameNix.Common;
using MineTra.Contracts;
using Xunit;

namespace DrameNix.Tests.Common
{
    // A button's reference number gives its call type, and the call type the recording type that
    // the media engine rotates (sent to it as a number).
    public class CallButtonTypesTests
    {
        /// <summary>
        /// Each row traces one prefix. "cDt17" gives CloudDialTone, yet its recording type is the
        /// same ring type that "sVC17" gets.
        /// </summary>
        [Theory]
        [InlineData("sPK17", CallType.ShoutDown, "sPK", (int)C9RecButtonType.C9_Rec_Shout)]
        [InlineData("sVC17", CallType.RingDown, "sVC", (int)C9RecButtonType.C9_Rec_Ring)]
        [InlineData("iCM17", CallType.Intercom, "iCM", (int)C9RecButtonType.C9_Rec_Intercom)]
        [InlineData("hoot17", CallType.NonMulticastHoot, "hoot", (int)C9RecButtonType.C9_Rec_Hoot)]
        [InlineData("cDt17", CallType.CloudDialTone, "cDt", (int)C9RecButtonType.C9_Rec_Ring)]
        public void AReferenceNumberGivesItsCallTypeAndRecordingType(string refNum, CallType expected, string vc, int recType)
        {
            var callType = CallButtonTypes.GetCallType(refNum);

            Assert.Equal(expected, callType);
            Assert.Equal(vc, CallButtonTypes.VcType(refNum));
            // GetCallType returns a nullable, so Value is read only after the equality check above
            // has pinned it to a known type.
            Assert.Equal(recType, (int)CallButtonTypes.NativeAppBridgeCallType(callType.Value));
        }

        [Fact]
        public void CallTypesWithoutARecordingTypeGiveNoneOfTheEngineTypes()
        {
            var na = CallButtonTypes.NativeAppBridgeCallType(CallType.TvAudio);

            Assert.Equal(C9RecButtonType.NA, CallButtonTypes.NativeAppBridgeCallType(CallType.Pbx));
            Assert.Equal(C9RecButtonType.NA, na);
            // NA must differ from every engine type, so a call type without a recording never
            // selects one of them.
            Assert.DoesNotContain(na, new[] { C9RecButtonType.C9_Rec_Shout, C9RecButtonType.C9_Rec_Ring, C9RecButtonType.C9_Rec_Intercom, C9RecButtonType.C9_Rec_Hoot, C9RecButtonType.C9_Rec_Sfu_Hoot, C9RecButtonType.C9_Rec_Sip });
        }

        [Fact]
        public void AnUnknownPrefixIsNoCallTypeAndNullThrows()
        {
            Assert.Null(CallButtonTypes.GetCallType("grp17"));
            // Upper-case "SPK" does not match "sPK", so the prefix comparison is case sensitive.
            Assert.False(CallButtonTypes.IsValidCallType("SPK17"));
            Assert.Null(CallButtonTypes.VcType("grp17"));
            Assert.Equal("Hoot", CallButtonTypes.ConnectionType(CallType.Hoot));
            // VcType also takes a call type; NonSelective answers with the same "cDt" prefix that
            // the CloudDialTone button above carries.
            Assert.Equal("cDt", CallButtonTypes.VcType(CallType.NonSelective));
            Assert.Throws<NullReferenceException>(() => CallButtonTypes.GetCallType(null));
        }
    }
}
