// Stands in for the DrariRia helpers that the remote control code calls on the DTOs: Serialize
// (the bytes a message is sent as over the CTI web socket), DeSerialize (a message read back from
// such bytes or from a response stream) and TriStateBool (a call property value
// of CallStatus.CallProperties, null where the state is not known).
using System.IO;
using Google.Protobuf;
using DrariRia.Dto;

namespace DrariRia
{
    public static class DtoExtensions
    {
        public static byte[] Serialize(this IMessage message)
        {
            return message.ToByteArray();
        }

        public static T DeSerialize<T>(this byte[] data) where T : IMessage<T>, new()
        {
            var message = new T();
            message.MergeFrom(data);
            return message;
        }

        public static T DeSerialize<T>(this Stream stream) where T : IMessage<T>, new()
        {
            var message = new T();
            message.MergeFrom(stream);
            return message;
        }

        public static TriStateBool TriStateBool(this bool value)
        {
            return ((bool?) value).TriStateBool();
        }

        public static TriStateBool TriStateBool(this bool? value)
        {
            return value.HasValue ? new TriStateBool { BoolVal = value.Value } : new TriStateBool { IsNull = true };
        }
    }
}
