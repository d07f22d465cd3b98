/*
 * Holds intercom data. A room record is keyed by reference number and socket id, compares by value
 * and maps to JSON names. A wrapper shape carries a status, a message and a room list. An intercom
 * connection's device use and busylight state depend on its mode.
 */
using System.Collections.Generic;
using MineTra.Contracts;
using Newtonsoft.Json;

namespace DrameNix.Common.DialPadState.CallConnections
{
    public class SipIntercomRoom
    {        
        [JsonProperty("c9RefNum")]
        public string C9RefNum { get; set; }

        [JsonProperty("socketId")]
        public string SocketId { get; set; }        

        public override bool Equals(object obj)
        {
            var item = obj as SipIntercomRoom;
            if (item == null)
            {
                return false;
            }

            // Two rooms are equal when both strings match, with null equal to null here. An object
            // of another type gives false.
            return C9RefNum == item.C9RefNum &&
                   SocketId == item.SocketId;
        }

        public override int GetHashCode()
        {
            // Multiplying by 397 before the XOR makes rooms with swapped values usually hash
            // differently. Null fields count as 0, which matches Equals.
            return ((C9RefNum != null ? C9RefNum.GetHashCode() : 0)*397) ^ 
                   (SocketId != null ? SocketId.GetHashCode() : 0);
        }
    }

    public class SipIntercomRoomTempObj
    {
        public string statusMsg { get; set; }
        public int status { get; set; }
        public List<SipIntercomRoom> data { get; set; }
    }

    public class IntercomConnection : ConnectionBase
    {
        public IntercomConnection(IConnectionUnderlying underlying, AudioDeviceTarget device, IntercomMode intercomMode)
            : base(underlying, device)
        {
            IntercomMode = intercomMode;
        }

        public IntercomMode IntercomMode { get; }


        /// <summary>
        /// In any mode other than ChannelAndMic the sequence is empty, so the intercom claims no
        /// audio device.
        /// </summary>
        public override IEnumerable<KeyValuePair<AudioDeviceTarget, CallType>> GetUsedDevices()
        {
            if (IntercomMode == IntercomMode.ChannelAndMic)
            {
                foreach (var c in base.GetUsedDevices())
                {
                    yield return c;
                }
            }
        }

        public override string GenerateLog(string identifier)
        {
            return $"{base.GenerateLog(identifier)}. Intercom Mode: {IntercomMode}";
        }

        /// <summary>
        /// Shows busy only when the base check agrees and the mode is ChannelAndMic.
        /// </summary>
        public override bool IsBusyOnBusylight()
        {
            return base.IsBusyOnBusylight() && IntercomMode == IntercomMode.ChannelAndMic;
        }
    }
}
