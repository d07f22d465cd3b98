/*
 * Applies a leave, mute or unmute action to the conference connection found by meeting id. Only
 * the first matching connection is acted on. Leave removes it from the store and lists it for
 * release, while mute and unmute only add it to ToMute or ToUnmute. The outcome is Succeed on
 * every path, including when nothing matches or the invoke mode is none of the three.
 */
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtImActionStrategy : ConnectionStrategyBase<CdtUnsupervisedConferenceImActionRequest, CdtUnsupervisedConferenceActionResult>
    {
        private readonly IConnectionStore _connectionStore;

        public CdtImActionStrategy(IConnectionStore connectionStore, IAudioDeviceManager audioDeviceManager) :
            base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
        }
        
        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CdtImAction;

        public override CdtUnsupervisedConferenceActionResult Execute(CdtUnsupervisedConferenceImActionRequest actionRequest)
        {
            var result = new CdtUnsupervisedConferenceActionResult();
            var existing = _connectionStore.MatchConferenceConnections(actionRequest.MeetingId);
            // The null-conditional covers a null result from the store; an empty sequence also
            // yields null here.
            var connection = existing?.FirstOrDefault();

            if (connection != null)
            {
                if (actionRequest.InvokeMode == CloudDialToneImInvokeMode.Leave)
                {
                    // Removed from the store before being queued for release, so later lookups by
                    // meeting id no longer find it.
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

            result.Outcome = ConnectionResultOutcome.Succeed;

            return result;
        }
    }
}
