/*
 * Builds a shout-down compliance request on top of the shared base request and adds two flags,
 * each computed once in the constructor. The current flag comes from the current socket snapshot
 * and state, and the previous flag from the previous ones. Both are computed by
 * CalculateGatewayUBusySignaledOnly, which reads the user's gateway session and the mic state of
 * the other users' valid sessions. The two-snapshot constructor computes both flags separately,
 * while the single-snapshot constructors compute one flag and copy it. The setters are private, so
 * the flags cannot change after construction.
 */
using System.Linq;
using C9Logging.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Compliance;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Gateway;
using C9StateMachine;

namespace C9CallTypes.ShoutDown.Compliance
{
    /// <summary>
    /// Works out, for each of the two states, whether U-busy comes only from the gateway session
    /// signalling, so the busy checks can disregard it.
    /// </summary>
    public class ShoutDownComplianceRequest : ComplianceRequestBase<ShoutDownState>
    {
        /// <summary>
        /// Describes CurrentState and is passed alongside it wherever the current state's busy
        /// status is checked.
        /// </summary>
        public bool IsGatewayUBusySignaledOnly { get; private set; }
        public bool PreviousIsGatewayUBusySignaledOnly { get; private set; }
        
        public ShoutDownComplianceRequest(string c9ReferenceNumber, string vcId, string vcinstId, string usId, string version, bool opusVad,
            bool isRecorded, string userName, string buttonLabel, SocketObject previousSocketObject, SocketObject currentSocketObject, 
            ShoutDownState previousState, ShoutDownState currentState, ComplianceRequestReason requestReason, 
            IGatewayService gatewayService, ILogService logService, IRefreshLoginService refreshLoginService, ICallComplianceListener listener)
            : base(c9ReferenceNumber, vcId, vcinstId, usId, version, opusVad, isRecorded, userName, buttonLabel, previousSocketObject, currentSocketObject, previousState,
                currentState, requestReason, gatewayService, logService, refreshLoginService, listener)
        {
            // The base constructor runs before this body, so CurrentSocketObject, CurrentState and
            // UserName are already set when they are read here.
            IsGatewayUBusySignaledOnly = CalculateGatewayUBusySignaledOnly(CurrentSocketObject, CurrentState, UserName);
            // This is computed apart from the current flag, so it can differ across a transition.
            // For example, it is true before another user turns a mic on and false after.
            PreviousIsGatewayUBusySignaledOnly = CalculateGatewayUBusySignaledOnly(PreviousSocketObject, PreviousState, UserName);
        }
        public ShoutDownComplianceRequest(string c9ReferenceNumber, string vcId, string vcinstId, string usId, string version, bool opusVad,
            bool isRecorded, string userName, string buttonLabel, SocketObject lastSocketObject, ShoutDownState state, string recordingFileName, bool isChannelized, ComplianceRequestReason requestReason,
            IGatewayService gatewayService, ILogService logService, IRefreshLoginService refreshLoginService, ICallComplianceListener listener)
            : base(c9ReferenceNumber, vcId, vcinstId, usId, version, opusVad, isRecorded, userName, buttonLabel, lastSocketObject, state,
                recordingFileName, isChannelized, requestReason, gatewayService, logService, refreshLoginService, listener)
        {
            // With a single socket snapshot there is no separate earlier state, so the previous
            // flag copies the current one.
            IsGatewayUBusySignaledOnly = CalculateGatewayUBusySignaledOnly(CurrentSocketObject, CurrentState,
                UserName);
            PreviousIsGatewayUBusySignaledOnly = IsGatewayUBusySignaledOnly;
        }

        /// <summary>
        /// Differs from the second constructor only in the arguments it passes to the base; the
        /// flags are set the same way.
        /// </summary>
        public ShoutDownComplianceRequest(string c9ReferenceNumber, string vcId, string vcinstId, string usId, string version, bool opusVad,
            bool isRecorded, string userName, string buttonLabel, SocketObject lastSocketObject, ShoutDownState state, ComplianceRequestReason requestReason,
            IGatewayService gatewayService, ILogService logService, IRefreshLoginService refreshLoginService, ICallComplianceListener listener)
            : base(c9ReferenceNumber, vcId, vcinstId, usId, version, opusVad, isRecorded, userName, buttonLabel, lastSocketObject, state,
                requestReason, gatewayService, logService, refreshLoginService, listener)
        {
            IsGatewayUBusySignaledOnly = CalculateGatewayUBusySignaledOnly(CurrentSocketObject, CurrentState,
                UserName);
            PreviousIsGatewayUBusySignaledOnly = IsGatewayUBusySignaledOnly;
        }

        /// <summary>
        /// True only when the state is U-busy, the user's gateway session signals "son"
        /// (case-insensitive), and no other valid session has its mic on; a null socket gives
        /// false.
        /// </summary>
        private bool CalculateGatewayUBusySignaledOnly(
            SocketObject socketObject, ShoutDownState state, string userName)
        {
            // Any state that is not U-busy gives false without looking at the sessions.
            if (socketObject != null && state.IsUBusy)
            {
                var gatewaySession = socketObject.ShoutDownRingDownGatewaySession(userName);
                // Holds the other users' mic-on sessions, not a number. The requesting user is
                // excluded, so only other people's mics can make the result false.
                var validMicOnSessionCount = socketObject.GetShoutDownRingDownValidSessions()
                    .ExcludeUser(userName)
                    .MicOnSessions();
                // A null result from MicOnSessions is treated the same as an empty one.
                var validMicOnSessionCountIsZero = validMicOnSessionCount == null
                                                   || !validMicOnSessionCount.Any();

                // For example, U-busy with gateway Sig "SON" and every other mic off gives true.
                // The same state with one other mic on, or with no gateway session, gives false.
                return
                    gatewaySession != null &&
                    validMicOnSessionCountIsZero &&
                    string.Equals(gatewaySession.Sig, "son", System.StringComparison.InvariantCultureIgnoreCase);
            }

            return false;
        }
    }
}
