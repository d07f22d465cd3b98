/*
 * Holds an intercom room's reference number and socket id, serialized as c9RefNum and socketId and
 * compared by value. SipIntercomRoomTempObj wraps a payload made of a status, a message and a list
 * of rooms.
 */
using C9CallTypes.Intercom.Contracts.Connection;
using System.Collections.Generic;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using Google.Protobuf;
using Prism.Mvvm;
using Newtonsoft.Json;

namespace C9CallTypes.Intercom.Services
{
    public class SipIntercomRoom : ISipIntercomRoom
    {
        [JsonProperty("c9RefNum")]
        public string C9RefNum { get; set; }

        [JsonProperty("socketId")]
        public string SocketId { get; set; }

        /// <summary>
        /// Two rooms are equal only when both strings match, with nulls counting as equal.
        /// GetHashCode combines the same two fields, so equal rooms hash alike, and unchecked lets
        /// the multiply wrap on overflow.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as SipIntercomRoom;
            return other != null && C9RefNum == other.C9RefNum && SocketId == other.SocketId;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((C9RefNum != null ? C9RefNum.GetHashCode() : 0) * 397) ^ (SocketId != null ? SocketId.GetHashCode() : 0);
            }
        }
    }

    public class SipIntercomRoomTempObj
    {
        public string statusMsg { get; set; }
        public int status { get; set; }
        public List<SipIntercomRoom> data { get; set; }
    }
}
