/*
 * Models the gateway's socket object: a named channel with its status, device failures, recording
 * file names, sessions and global mute lists, plus optional recorder data. ToString and ToDict
 * expose the same four fields, so a field added to one should be added to the other.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace MineTra.Contracts.Gateway.Models
{
    [DebuggerDisplay("SoName={SoName}")]
    public class SocketObject
    {
        public override string ToString()
        {
            return $"{nameof(SoName)}={SoName}, {nameof(DeviceFailureFlag)}={DeviceFailureFlag}, {nameof(RecFilename)}={RecFilename}, {nameof(RecFilenameChannelized)}={RecFilenameChannelized}";
        }

        /// <summary>
        /// Builds a new dictionary on every call; DeviceFailureFlag becomes its enum text, while
        /// null file names stay null values.
        /// </summary>
        public Dictionary<string, string> ToDict()
        {
            return new Dictionary<string, string>()
            {
                { "SoName", SoName },
                { "DeviceFailureFlag", DeviceFailureFlag.ToString() },
                { "RecFilename", RecFilename },
                { "RecFilenameChannelized", RecFilenameChannelized },
            };
        }

        public string RecFilename { get; set; }

        public string RecFilenameChannelized { get; set; }
        
        public string SoName { get; set; }

        public int Stat { get; set; }

        public string StatMsg { get; set; }

        public DeviceFailureFlag DeviceFailureFlag { get; set; }

        /// <summary>
        /// Sessions holds the participants in the channel, each described by a Session.
        /// </summary>
        public Session[] Sessions { get; set; }

        public string[] GlobalMicMuteUsers { get; set; }

        public string[] GlobalHsMuteUsers { get; set; }

        /// <summary>
        ///  Get the recorder data within the append socket object.
        /// </summary>
        public SocketObjectRecorder SocketObjectRecorder { get; set; }

        /// <summary>
        ///  Update the associated reason the recording is happening.
        /// </summary>
        public SocketObject UpdateRecorderReason(RecorderReason reason)
        {
            // Without recorder data the reason is dropped and the object is returned unchanged.
            if (SocketObjectRecorder != null)
            {
                SocketObjectRecorder.RecordReason = reason;
            }
            // Returning this lets a caller chain the update, for example
            // so.UpdateRecorderReason(reason).ToDict().
            return this;
        }
    }

#pragma warning disable 1591
    /// <summary>
    /// Only Pid and Vcname are marked, so a data contract serializer reads and writes just these
    /// two members.
    /// </summary>
    [DataContract]
    public class FakeSoObject
    {
        [DataMember]
        public string Pid { get; set; }

        [DataMember]
        public string Vcname { get; set; }
    }
#pragma warning restore 1591
}
