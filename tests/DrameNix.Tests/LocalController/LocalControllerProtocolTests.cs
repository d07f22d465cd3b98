/*
 * Round-trips the local controller protocol messages through their protobuf bytes: a Request
 * carrying the InvokeButton case of its oneof, and a Response with a sequence number, one button
 * update and one removal. Equality on the parsed Response compares every field, repeated lists
 * included, so a field lost in encoding fails the test.
 */
using System.Linq;
using C9LocalController.Protocol;
using Google.Protobuf;
using Xunit;

namespace DrameNix.Tests.LocalController
{
    public class LocalControllerProtocolTests
    {
        [Fact]
        public void ARequestAndAResponseAreReadBackFromTheirBytes()
        {
            var request = new Request { InvokeButton = new InvokeButton { C9RefNumber = "C9-42", InvokeMode = InvokeMode.Release } };
            var response = new Response
            {
                SequenceNumber = 7,
                ButtonUpdates = new ButtonUpdates
                {
                    Updates = { new ButtonState { C9RefNumber = "C9-42", Type = ButtonType.Hoot, ConnectionState = ConnectionState.Active, Volume = 3 } },
                    Removals = { new ButtonRemoval { C9RefNumber = "C9-7" } }
                }
            };

            var readRequest = Request.Parser.ParseFrom(request.ToByteArray());
            var readResponse = Response.Parser.ParseFrom(response.ToByteArray());

            // MessageCase shows which oneof member the bytes carried.
            Assert.Equal(Request.MessageOneofCase.InvokeButton, readRequest.MessageCase);
            Assert.Equal(InvokeMode.Release, readRequest.InvokeButton.InvokeMode);
            Assert.Equal(response, readResponse);
            Assert.Equal(ButtonType.Hoot, readResponse.ButtonUpdates.Updates.Single().Type);
        }
    }
}
