/*
 * Applies a drop, mute or unmute action to a conference connection matched by meeting id. Only the
 * first match is acted on. Drop removes it from the store and puts it in ToRelease, while mute and
 * unmute only add it to ToMute or ToUnmute.
 */
using C9CallTypes.CloudDialTone.Contracts.Connection;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using System.Linq;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtImActionStrategy : ConnectionStrategyBase<CdtUnsupervisedConferenceImActionRequest, CdtUnsupervisedConferenceActionResult>
    {
        private readonly IConnectionStore _connectionStore;

        public CdtImActionStrategy(IConnectionStore connectionStore,
            IAudioDeviceManager audioDeviceManager) : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
        }

        public override ConnectionStrategyType StrategyType =>
            ConnectionStrategyType.CloudDialToneImActionStrategy;

        public override CdtUnsupervisedConferenceActionResult Execute(CdtUnsupervisedConferenceImActionRequest actionRequest)
        {
            var result = new CdtUnsupervisedConferenceActionResult();
            // The null-conditional covers a null match list and FirstOrDefault covers an empty
            // one; in both cases no connection is touched.
            var connection = _connectionStore.MatchConferenceConnections(actionRequest.MeetingId)?.FirstOrDefault();
            if (connection != null)
            {
                if (actionRequest.InvokeMode == CloudDialToneImInvokeMode.Drop)
                {
                    _connectionStore.RemoveConnection(connection);
                    result.ToRelease.Add(connection);
                }
                else if (actionRequest.InvokeMode == CloudDialToneImInvokeMode.Mute)
                {
                    result.ToMute.Add(connection);
                }
                else if (actionRequest.InvokeMode == CloudDialToneImInvokeMode.Unmute)
                {
                    result.ToUnmute.Add(connection);
                }
            }
            // Outcome is set to Success on every path, including when nothing matched or the mode
            // is none of the three, in which case nothing is added to the lists.
            result.Outcome = ConnectionResultOutcome.Success;
            return result;
        }
    }
}
