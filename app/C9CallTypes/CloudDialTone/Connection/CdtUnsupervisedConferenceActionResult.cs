/*
 * Result returned for unsupervised conference actions. Besides the connection to join, it carries
 * the conference id, the on-demand recording choice and whether mute is kept.
 */
using DrameNix.Common.DialPadState.CallConnections;
using C9CallTypes.CloudDialTone.Contracts.Connection;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtUnsupervisedConferenceActionResult :
        ConnectionResultBase,
        IConnectionResult<ICloudDialToneConnection>
    {
        /// <summary>
        /// The release reason is fixed at AdHocAllCalls, and any assignment is silently discarded.
        /// </summary>
        public override ReleaseReason ReleaseReason { get => ReleaseReason.AdHocAllCalls; set { } }

        public ICloudDialToneConnection ToConnect { get; set; }

        public string ConferenceId { get; set; }

        public bool? RecordingOnDemand { get; set; }
        public bool KeepMute { get; set; }

        public override string GenerateLog(string identifier) => $"{base.GenerateLog(identifier)}";

        protected override string LogToConnect(string identifier) => ToConnect == null ? "ToConnect: Empty" : $"ToConnect: \n - {ToConnect.GenerateLog(identifier)}";
    }
}
