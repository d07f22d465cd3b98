// Stands in for the protobuf message extension that ProtobufService calls, which no part holds:
// the message's bytes as the content of a request.
using System.Net.Http;
using Google.Protobuf;

namespace DrameNix.Common.Extensions
{
	public static class ProtobufMessageExtensions
	{
		public static HttpContent ToByteContent(this IMessage message) => new ByteArrayContent(message.ToByteArray());
	}
}
