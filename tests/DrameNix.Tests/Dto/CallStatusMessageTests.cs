/*
 * Checks that a call status wrapped in an outgoing message survives a byte round trip. The status
 * fills nested connection and dial tone data, tri-state call properties, an active user and a
 * header, and parsing the serialized bytes must give an equal message. Spot checks confirm the
 * oneof case, a nested field, the status reason and both tri-state values.
 */
using DrariRia;
using DrariRia.Dto;
using Xunit;

namespace DrameNix.Tests.Dto
{
    public class CallStatusMessageTests
    {
        [Fact]
        public void ACallStatusSentToARemoteControllerIsReadBackFromItsBytes()
        {
            // Set the way CdtRemoteStatusUploader fills a status and the web socket sender wraps it.
            var status = new CallStatus
            {
                ConnectionId = new ConnectionId { DialTone = new DialTone { FarEndNumber = "2125550100", ExtensionNumber = "4410", NearEndNumber = "4410" } },
                ButtonLabel = "NY Desk",
                ButtonId = 77,
                Device = "LHS",
                DialToneInfo = new DialToneInfo { Appearance = "cdt-4410-1", FarEndName = "Broker", FarEndNumber = "2125550100", DialedNumber = "2125550100", NearEndNumber = "4410" },
                TsNow = 1700000000123,
                CallProperties = { { "private", true.TriStateBool() }, { "onMute", ((bool?) null).TriStateBool() } },
                CallDurationMillis = 2500,
                UcIdTs = "6f1c0b3e-1d1a-4c55-9a51-3f0e2b7d9c11",
                CallStatusCode = StatusCode.CallOutgoingActiveResponse,
                StatusChangeCode = StatusReason.DroppedByFarEnd,
            };
            // ActiveUsers is a repeated field, so its entry is added rather than assigned.
            status.ActiveUsers.Add(new ActiveUser { UserId = 12, GroupId = 3, IsFarEnd = true, IsTalking = true });
            var message = new OutgoingMessage { CallStatus = status };
            message.Headers.Add("Authorization", "Bearer token");

            // Serialize writes the bytes and the generated parser reads them back.
            var read = OutgoingMessage.Parser.ParseFrom(message.Serialize());

            // Protobuf message equality compares every field, including headers, map entries and
            // repeated users.
            Assert.Equal(message, read);
            Assert.Equal(OutgoingMessage.MessageOneofOneofCase.CallStatus, read.MessageOneofCase);
            Assert.Equal("4410", read.CallStatus.ConnectionId.DialTone.ExtensionNumber);
            Assert.Equal(StatusReason.DroppedByFarEnd, read.CallStatus.StatusChangeCode);
            Assert.True(read.CallStatus.CallProperties["private"].BoolVal);
            // The null tri-state comes back as IsNull, not as false.
            Assert.True(read.CallStatus.CallProperties["onMute"].IsNull);
        }
    }
}
