/*
 * Answers a SIP intercom response by looking up the connection already stored under the source's
 * reference number. In Static mode it only reports the matched SIP call. In AutoAnswer mode it
 * takes the connection out of the store and either reopens it on the same device in AutoAnswer
 * mode or marks it for release, depending on the call's roll-over. The outcome is always Connect.
 */
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Connection;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using C9StateMachine;
using QuabeVia.Components.DialBoard.ConnectionStrategy;

namespace C9CallTypes.Intercom.Connection
{
    public class SipIntercomConnectionResponseStrategy : ConnectionStrategyBase<SipIntercomConnectionResponseRequest, SipIntercomConnectionResponseResult>
    {
        private readonly IConnectionStore _connectionStore;
        private readonly IAudioDeviceManager _audioDeviceManager;

        public SipIntercomConnectionResponseStrategy(IConnectionStore connectionStore, IAudioDeviceManager audioDeviceManager)
            : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
            _audioDeviceManager = audioDeviceManager;
        }

        public override SipIntercomConnectionResponseResult Execute(SipIntercomConnectionResponseRequest request)
        {
            var result = new SipIntercomConnectionResponseResult();
            // Only a connection of type IntercomConnection under the same reference is found; a
            // null result leaves the result empty.
            var existingConnection = _connectionStore.Match<IntercomConnection>(request.Source.C9RefNum);

            if (existingConnection != null)
            {
                // Only a connection whose underlying is a SIP intercom call is handled; any other
                // underlying leaves the store and result unchanged.
                var existingSip = existingConnection?.Underlying as ISipIntercomCallInfo;
                if (existingSip != null)
                {
                    if (request.InvokeMode == IntercomInvokeMode.Static)
                    {
                        result.MatchedSipIntercomCallInfo = existingSip;
                    }
                    else if (request.InvokeMode == IntercomInvokeMode.AutoAnswer)
                    {
                        // The connection leaves the store before RollOver is asked, so it is gone
                        // from the store on either branch.
                        _connectionStore.RemoveConnection(existingConnection);
                        // When RollOver is true, a new connection opens on the old connection's
                        // device in AutoAnswer mode; when false, the old connection is handed back
                        // for release.
                        if (existingSip.RollOver())
                        {
                            result.ToConnect = _connectionStore.CreateIntercomConnection(existingConnection.Device, existingSip, IntercomMode.AutoAnswer);
                        }
                        else
                        {
                            result.ToRelease.Add(existingConnection);
                        }
                    }
                }
            }

            // Set in every case, including when nothing matched or the mode was neither Static nor
            // AutoAnswer.
            result.Outcome = ConnectionResultOutcome.Connect;
            return result;
        }

        public override ConnectionStrategyType StrategyType
        {
            get
            {
                return ConnectionStrategyType.SipIntercomResponseRequest;
            }
        }
    }
}
