using Newtonsoft.Json;
using System;

namespace MineTra.Contracts.Gateway.Models
{
    public static class DeviceFailureFlagExtensions
    {
        /// <summary>
        /// True only when the flags include an input or output error for the given device.
        /// </summary>
        public static bool MatchesDevice(this DeviceFailureFlag deviceFailureFlag, AudioDeviceTarget device)
        {
            // No failure (None) never matches any device.
            if (deviceFailureFlag == DeviceFailureFlag.None) return false;
            if (device == AudioDeviceTarget.Mic && (deviceFailureFlag.HasFlag(DeviceFailureFlag.MicInputError) || deviceFailureFlag.HasFlag(DeviceFailureFlag.MicOutputError))) return true;
            if (device == AudioDeviceTarget.LeftHandset && (deviceFailureFlag.HasFlag(DeviceFailureFlag.LhsInputError) || deviceFailureFlag.HasFlag(DeviceFailureFlag.LhsOutputError))) return true;
            if (device == AudioDeviceTarget.RightHandset && (deviceFailureFlag.HasFlag(DeviceFailureFlag.RhsInputError) || deviceFailureFlag.HasFlag(DeviceFailureFlag.RhsOutputError))) return true;
            // None, DeviceCount and any other target never match.
            return false;
        }
    }

    public class SocketObjectRecorder
    {
        /// <summary>
        /// Each recorder gets a fresh Id, so two recorders for the same C9Ref stay distinct.
        /// </summary>
        public SocketObjectRecorder(string c9Ref, RecorderReason reason)
        {
            C9Ref = c9Ref;
            Id = Guid.NewGuid().ToString();
            RecordReason = reason;
        }

        /// <summary>
        /// Reason for recording.
        /// </summary>
        public RecorderReason RecordReason { get; set; }

        /// <summary>
        ///  C9Ref of recording
        /// </summary>
        public string C9Ref { get; set; }

        /// <summary>
        ///  Id used to associate a recording of a button specific in a size # of seconds.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        ///  Generate a serialized format of this object.
        /// </summary>
        public string GenerateMessage(object data, RecordedWhen when)
        {
            // Property names here are the JSON keys of the packet; renaming them changes the wire
            // format.
            var packet = new
            {
                c9_ref = C9Ref, // channel name
                id = Id, // id for tagging this record
                reason = RecordReason.ToString(),
                recorded_when = when.ToString(),

                data = data, // actual message
            };

            // Null values, including a null data, are left out of the JSON; output is a single
            // line.
            var settings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,                
                Formatting = Formatting.None,                
            };
            // Example: {"c9_ref":"x","id":"...","reason":"...","recorded_when":"...","data":{...}}
            return JsonConvert.SerializeObject(packet, settings);
        }
    }
}
