/*
 * Holds the outcome of a cloud dial tone connection action: the connection to join, the
 * connections that stay in the SFU, a conference id, a map from device to call type, and mute and
 * recording flags. It also renders these into a log that extends the base log text.
 */
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtActionResult : ConnectionResultBase, IConnectionResult<ICloudDialToneConnection>, ISfuActionResult
    {
        public CdtActionResult()
        {
            DeviceInUse = new Dictionary<AudioDeviceTarget, CallType>();
            ConnectionsToRemainInSfu = new List<ICloudDialToneConnection>();
        }

        /// <summary>
        /// Always reports ErrorCdtConnectionFailure, and values assigned through the setter are
        /// discarded.
        /// </summary>
        public override ReleaseReason ReleaseReason
        {
            get => ReleaseReason.ErrorCdtConnectionFailure;
            set
            {
            }

        }

        public ICloudDialToneConnection? ToConnect { get; set; }
        public IList<ICloudDialToneConnection> ConnectionsToRemainInSfu { get; }
        public string? ConferenceId { get; set; }

        public IDictionary<AudioDeviceTarget, CallType> DeviceInUse { get; set; }
        public bool? RecordingOnDemand { get; set; }

        public bool KeepMute { get; set; }

        public override string GenerateLog(string identifier)
        {
            var log = base.GenerateLog(identifier) ?? "";

            // Each remaining connection's log goes on its own line prefixed by "  -- ", and
            // nothing is appended when the list is empty.
            if (ConnectionsToRemainInSfu.Any())
            {
                log += $"\nConnectionToRemainInSfu \n  -- {string.Join("\n  -- ", ConnectionsToRemainInSfu.Select(x=> x.GenerateLog(identifier) ?? ""))}";
            }

            return log;
        }

        protected override string LogToConnect(string identifier)
        {
            return ToConnect == null 
                ? "ToConnect: Empty" 
                : $"ToConnect: \n - {ToConnect.GenerateLog(identifier)}";
        }
    }
}
