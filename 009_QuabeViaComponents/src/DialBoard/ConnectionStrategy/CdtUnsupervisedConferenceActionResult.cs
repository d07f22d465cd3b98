/*
 * Carries the outcome of an unsupervised conference action: the connection to bring up, the
 * conference id, the on-demand recording flag and whether mute should be kept.
 */
using IAppearanceModel = QuabeVia.Components.Cdt.ICdtExtensionAppearanceModel;
using CdtExtensionAppearanceRequest = QuabeVia.Components.Cdt.CdtExtensionAppearanceRequest;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{ 
    public class CdtUnsupervisedConferenceActionResult : ConnectionResultBase, IConnectionResult<CloudDialToneConnection>
    {
        /// <summary>
        /// ReleaseReason always reads ConferenceEnded, and its setter discards any assigned value.
        /// </summary>
        public override ReleaseReason ReleaseReason { get => ReleaseReason.ConferenceEnded; set { } }

        public CloudDialToneConnection ToConnect { get; set; }
        public string ConferenceId { get; set; }
        public bool? RecordingOnDemand { get; set; }
        public bool KeepMute { get; set; }

        public override string GenerateLog(string identifier)
        {
            // A null base log is turned into an empty string.
            return base.GenerateLog(identifier) ?? "";
        }

        protected override string LogToConnect(string identifier)
        {
            return ToConnect != null ? "ToConnect: \n - " + ToConnect.GenerateLog(identifier) : "ToConnect: Empty";
        }
     }
}
