/*
 * Describes a request to the unsupervised conference action flow. It carries the conference id,
 * the invoke mode and an optional on-demand recording choice. It hands the invoke source, the
 * conference id and an optional target device to ConnectionRequestBase. The strategy reads these
 * properties, and the overrides supply the strategy type and the text used when the request is
 * logged.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using System.Collections.Generic;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtUnsupervisedConferenceActionRequest : ConnectionRequestBase,
        IConnectionRequest<ICdtExtensionAppearanceModel, CloudDialToneInvokeMode, CdtUnsupervisedConferenceActionResult>
    {
        /// <summary>
        /// The conference id goes to the base constructor as well as being stored in ConferenceId.
        /// </summary>
        public CdtUnsupervisedConferenceActionRequest(string conferenceId, CloudDialToneInvokeMode invokeMode,
            InvokeSource invokeSource, AudioDeviceTarget? targetDevice = null, bool? recordingOnDemand = null)
            : base(invokeSource, conferenceId, targetDevice)
        {
            ConferenceId = conferenceId;
            InvokeMode = invokeMode;
            RecordingOnDemand = recordingOnDemand;
        }

        public string ConferenceId { get; }

        public ICdtExtensionAppearanceModel Source { get; }

        public CloudDialToneInvokeMode InvokeMode { get; }

        public IEnumerable<string> RemoteIdentifiers { get; }

        public bool? RecordingOnDemand { get; }

        /// <summary>
        /// A null RemoteIdentifiers is replaced by an empty list so string.Join has a sequence.
        /// With conference id c1 and a null recording value this gives "ConferenceId: c1,
        /// RemoteIdentifiers:, Recording: ".
        /// </summary>
        protected override string GetRequestLogDetails() => $"ConferenceId: {ConferenceId}, RemoteIdentifiers:{string.Join(",", RemoteIdentifiers ?? (new List<string>()))}, Recording: {RecordingOnDemand}";

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CdtUnsupervisedConference;

        protected override string LogInvokeMode() => InvokeMode.ToString();
    }
}
