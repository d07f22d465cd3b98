// Stands in for the DrariRia helpers that the remote control code calls on the DTOs: Serialize
// (the bytes a message is sent as over the CTI web socket) and TriStateBool (a call property value
// of CallStatus.CallProperties, null where the state is not known).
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
