/*
 * Converts CDT appearance state transitions into CallStatus messages for the remote controller.
 * Per call it keeps three records keyed by the appearance's C9RefNum: the last stored status, a
 * generated call id and a start time. Leaving Idle or Offline creates these records, entering Idle
 * or Offline removes them, and in between the call duration is measured from the stored start. The
 * status code comes from the CTI state machine, overridden for unsupervised or box-on joins, and a
 * message is sent only when it differs from the last stored status. GenerateStatusUpdate exposes
 * the stored status for a given C9RefNum.
 */
using System;
using System.Collections.Generic;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrariRia;
using DrariRia.Dto;
using DrameNix.Common.Services;
using DrameNix.Common.RemoteControl;
using C9StateMachine;
using QuabeVia.Components.Cdt;
using DrameNix.Common.Components.ActivityRecord;

namespace QuabeVia.Components.RemoteControl.RemoteControlStrategies
{
    public class CdtRemoteStatusUploader : ICdtRemoteStatusUploader<CdtState, ICdtExtensionAppearanceModel>
    {
        /// <summary>
        /// Last stored status per C9RefNum; it is the baseline for change detection and the source
        /// of the previous dropping cause.
        /// </summary>
        private readonly Dictionary<string, CallStatus> _callStatuses;
        /// <summary>
        /// Call id per C9RefNum: a new GUID string each time a call starts, sent as UcIdTs.
        /// </summary>
        private readonly Dictionary<string, string> _ucid;
        /// <summary>
        /// Local start time per C9RefNum, used to compute CallDurationMillis.
        /// </summary>
        private readonly Dictionary<string, DateTime> _duration;
        private readonly IRefreshLoginService _refreshLoginService;
        
        public CdtRemoteStatusUploader(IRefreshLoginService refreshLoginService)
        {
            _refreshLoginService = refreshLoginService;
            _callStatuses = new Dictionary<string, CallStatus>();
            _ucid = new Dictionary<string, string>();
            _duration = new Dictionary<string, DateTime>();
        }
        
        public void SendStatusUpdate(IRemoteControllerManager remoteControllerManager, ICdtExtensionAppearanceModel appearance, CdtState previousState, CdtState currentState, bool isDelete = false)
        {
            var acceptStatus = true;
            // When CallStatus cannot be sent, nothing is tracked either, so a call that starts
            // while sending is blocked has no stored records.
            if (!remoteControllerManager.CanSend<CallStatus>())
            {
                return;
            }

            // No need if go to Idle/Offline
            if (previousState.IsIdle || previousState.IsOffline)
            {
                // A move between resting states (Idle to Offline, Offline to Idle, or either to
                // itself) produces no update.
                if (currentState.IsIdle || currentState.IsOffline)
                {
                    return;
                }
            }

            // previousStatus stays null when no record exists; PreviousDroppingStatus maps that to
            // CtiDropping.None.
            _callStatuses.TryGetValue(appearance.C9RefNum, out var previousStatus);
            
            // Null far-end and extension fields become empty strings. FarendNumber fills the
            // far-end, dialed and connection far-end fields alike. userSpeakerOn and userMicOn
            // both come from PushToTalk, and disabled is set for an unsupervised join via another
            // party or when box-on info is present.
            var callStatus = new CallStatus
            {
                ConnectionId = new ConnectionId
                {
                    DialTone = new DialTone
                    {
                        FarEndNumber = appearance.FarendNumber ?? string.Empty,
                        ExtensionNumber = appearance.ExtensionViewModel.ExtensionNumber ?? string.Empty,
                        NearEndNumber = appearance.ExtensionViewModel.ExtensionNumber ?? string.Empty,
                    }
                },
                ButtonLabel = appearance.ButtonLabel,
                ButtonId = appearance.Id,
                Device = appearance.AudioDeviceType.ToShortString(),
                DialToneInfo = new DialToneInfo
                {
                    Appearance = appearance.C9RefNum,
                    FarEndName = appearance.FarendName ?? string.Empty,
                    FarEndNumber = appearance.FarendNumber ?? string.Empty,
                    DialedNumber = appearance.FarendNumber ?? string.Empty,
                    NearEndNumber = appearance.ExtensionViewModel.ExtensionNumber ?? string.Empty,
                },
                TsNow = _refreshLoginService.LocalTimeEpochMs,
                CallProperties =
                {
                    { "userSpeakerOn", appearance.PushToTalk.TriStateBool() },
                    { "userMicOn", appearance.PushToTalk.TriStateBool() },
                    { "private", appearance.ShowPrivacyLock.TriStateBool() },
                    { "onMute", appearance.IsMuted.TriStateBool() },
                    { "disabled", (appearance.JoinedUnsupervisedViaOther || appearance.BoxOnInfo != null).TriStateBool() },
                },
            };
            
            // Generate new entry for new call
            if (previousState.IsIdle || previousState.IsOffline)
            {
                // The new status is stored immediately, but the comparison further down still uses
                // the previousStatus read earlier.
                _ucid[appearance.C9RefNum] = Guid.NewGuid().ToString();
                _callStatuses[appearance.C9RefNum] = callStatus;
                _duration[appearance.C9RefNum] = DateTime.Now;
            }
            else
            {
                // Elapsed time since the stored start; for example, a start 2.5 s earlier gives
                // 2500.
                callStatus.CallDurationMillis = (long)(DateTime.Now - _duration[appearance.C9RefNum]).TotalMilliseconds;
            }
            
            // Calculated status
            callStatus.UcIdTs = _ucid[appearance.C9RefNum];
            // A delete always reports Idle with reason C, skipping the state machine and the
            // active-user list.
            if (isDelete)
            {
                callStatus.CallStatusCode = StatusCode.Idle;
                callStatus.StatusChangeCode = StatusReason.C;
            }
            else
            {
                // The state machine receives the previous and current states plus a dropping cause
                // taken from the last stored reason: E means far end, C means user, P means peer.
                var ctiChange =
                    CtiCdtStateMachine.GetStatus(new CtiCdtStatePreconditions(previousState, currentState, PreviousDroppingStatus(previousStatus)));
                if (Enum.IsDefined(typeof(StatusCode), ctiChange.StatusCode) &&
                    Enum.IsDefined(typeof(StatusReason), ctiChange.StatusReason))
                {
                    // While the call is live, an unsupervised join takes precedence over box-on.
                    // Both override the state machine's result and always send; only the
                    // state-machine branch can suppress sending through ctiChange.Send.
                    if (appearance.JoinedUnsupervisedViaOther && !currentState.IsIdle && !currentState.IsOffline)
                    {
                        callStatus.CallStatusCode = StatusCode.JoinedUnsupervised;
                        callStatus.StatusChangeCode = StatusReason.Joinu;
                    }
                    else if (appearance.BoxOnInfo != null && !currentState.IsIdle && !currentState.IsOffline)
                    {
                        callStatus.CallStatusCode = StatusCode.JoinedBoxOn;
                        callStatus.StatusChangeCode = StatusReason.Joinb;
                    }
                    else
                    {
                        callStatus.CallStatusCode = (StatusCode)ctiChange.StatusCode;
                        callStatus.StatusChangeCode = (StatusReason)ctiChange.StatusReason;
                        acceptStatus = ctiChange.Send;
                    }
                }
                else
                {
                    // An undefined code or reason throws here, leaving this C9RefNum's records in
                    // place.
                    throw new Exception(
                        $"Invalid CDT statusChange PreviousState {previousState} CurrentState {currentState} StatusCode: {ctiChange.StatusCode} StatusReason {ctiChange.StatusReason}");
                }

                // Peers come from the meeting when the state machine is Unsupervised, and from the
                // session otherwise.
                var sessions = appearance.StateMachine == CloudDialToneStateMachine.Unsupervised
                    ? appearance.ActivePeersFromMeeting
                    : appearance.ActivePeersFromSoSession;
                foreach (var item in sessions)
                {
                    // A Gid that does not parse as a long gives GroupId -1, and a peer counts as
                    // talking only when Mic is exactly "on".
                    var extendedCollabPeer = long.TryParse(item.Gid, out var groupId);
                    callStatus.ActiveUsers.Add(new ActiveUser
                    {
                        GroupId = extendedCollabPeer ? groupId : -1,
                        IsTalking = item.Mic == "on",
                        UserId = item.Uid,
                    });
                }   
            }

            // Reset if call is terminated
            if (currentState.IsIdle || currentState.IsOffline)
            {
                // Records are dropped on entering Idle or Offline so the next call starts fresh;
                // the status built here is still compared and may be sent below.
                _ucid.Remove(appearance.C9RefNum);
                _callStatuses.Remove(appearance.C9RefNum);
                _duration.Remove(appearance.C9RefNum);
            }

            // Send update if call status has changes
            var hasPropertyChanges = previousState.Equals(currentState) ? false : true;
            // hasPropertyChanges, true whenever the two states differ, is passed to CdtHasChanges
            // together with the old and new status.
            if (CallStatusExtension.CdtHasChanges(previousStatus, callStatus, hasPropertyChanges))
            {
                // A terminal status is not stored back, so the removal above stands.
                if (!currentState.IsIdle && !currentState.IsOffline)
                    _callStatuses[appearance.C9RefNum] = callStatus;
                // A send suppressed by the state machine still leaves the status stored as the new
                // baseline.
                if (acceptStatus)
                    remoteControllerManager.Send(callStatus);
            }

        }

        /// <summary>
        /// Maps the last stored reason code to the dropping cause the state machine expects; null
        /// or any other reason gives None.
        /// </summary>
        private static CtiDropping PreviousDroppingStatus(CallStatus previousStatus)
        {
            if (previousStatus == null)
            {
                return CtiDropping.None;
            }

            switch (previousStatus.StatusChangeCode)
            {
                case StatusReason.E:
                    return CtiDropping.FarEnd;
                case StatusReason.C:
                    return CtiDropping.User;
                case StatusReason.P:
                    return CtiDropping.Peer;
                default:
                    return CtiDropping.None;
            }
        }

        /// <summary>
        /// Returns the stored status for the C9RefNum, or null if none is tracked; nothing new is
        /// built.
        /// </summary>
        public CallStatus GenerateStatusUpdate(string c9Ref)
        {
            _callStatuses.TryGetValue(c9Ref, out var callStatus);
            return callStatus;
        }
    }
}
