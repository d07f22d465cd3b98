/*
 * Round-trips a PlayAudioReq of the media engine protocol through its bytes and compares the
 * parsed copy with the original. It then checks that the matching message type in the protocol
 * descriptor has the same field numbers, types and names as PlayAudioReq's own descriptor, listed
 * in field number order.
 */
using System.Linq;
using Dalmemex;
using Google.Protobuf;
using Xunit;

namespace DrameNix.Tests.Media
{
    public class MediaEngineMessageTests
    {
        [Fact]
        public void APlayFileRequestIsReadBackFromItsBytesWithTheProtocolsFieldNumbers()
        {
            var request = new PlayAudioReq { Id = 1, Filename = "ring.wav", Repeat = 3, Gain = 0.5f, Callback = true };

            var read = PlayAudioReq.Parser.ParseFrom(request.ToByteArray());

            Assert.Equal(request, read);
            Assert.Equal("ring.wav", read.Filename);
            // The protocol's own descriptor (WelvoBexReflection) gives the same field numbers and types.
            var protocol = WelvoBexReflection.Descriptor.MessageTypes.Single(m => m.ClrType == typeof(PlayAudioReq));
            Assert.Equal(
                protocol.Fields.InFieldNumberOrder().Select(f => (f.FieldNumber, f.FieldType, f.Name)),
                PlayAudioReq.Descriptor.Fields.InFieldNumberOrder().Select(f => (f.FieldNumber, f.FieldType, f.Name)));
        }
    }
}
