/*
 * Builds CallStatus messages for a shout-down button from its state transitions and sends them to
 * the remote controller. Per C9RefNum it keeps the last status, a generated call id and a start
 * time. For this call type Active and Offline are the resting states: leaving them starts a
 * record, and returning to them removes it. Status codes come from the shout-down CTI state
 * machine. Far-end peers come from the socket's non-gateway sessions, with the local user removed.
 * A message is sent whenever HasChanges reports a difference from the stored status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrariRia;
using DrariRia.Dto;
using DrameNix.Common.Services;
using DrameNix.Common.RemoteControl;
using C9StateMachine;
using QuabeVia.Components.DialBoard.Button;
using DrameNix.Common.Components.ActivityRecord;

namespace QuabeVia.Components.RemoteControl.RemoteControlStrategies
{
    public class ShoutDownRemoteStatusUploader : IStandardRemoteStatusUploader<ShoutDownState, ShoutDownViewModel>
    {
        private readonly Dictionary<string, CallStatus> _callStatuses;
        private readonly Dictionary<string, string> _ucid;
        private readonly Dictionary<string, DateTime> _duration;
        private readonly IRefreshLoginService _refreshLoginService;
        
        public ShoutDownRemoteStatusUploader(IRefreshLoginService refreshLoginService)
        {
            _refreshLoginService = refreshLoginService;
            _callStatuses = new Dictionary<string, CallStatus>();
            _ucid = new Dictionary<string, string>();
            _duration = new Dictionary<string, DateTime>();
        }
        
        public void SendStatusUpdate(IRemoteControllerManager remoteControllerManager, ShoutDownViewModel button, ShoutDownState previousState, ShoutDownState currentState, SocketObject socketObject, bool isDelete = false)
        {
            if (!remoteControllerManager.CanSend<CallStatus>())
            {
                return;
            }
            
            // No need if go to Active/Offline
            if (previousState.IsActive || previousState.IsOffline)
            {
                // A move between Active and Offline, or staying in either, sends nothing.
                if (currentState.IsActive || currentState.IsOffline)
                {
                    return;
                }
            }
            
            // Read before any write below, so this is the baseline for HasChanges.
            _callStatuses.TryGetValue(button.C9RefNum, out var previousStatus);

            // Only C9RefNumber identifies the connection here, unlike the dial-tone fields filled
            // in by the CDT uploader.
            var callStatus = new CallStatus()
            {
                ConnectionId = new ConnectionId()
                {
                    C9RefNumber = button.C9RefNum,
                },
                ButtonId = button.Button.Id
            };
            
            // Generate new UCID for new call
            if (previousState.IsActive || previousState.IsOffline)
            {
                // A call leaving Active or Offline gets a new id, a start time and a stored
                // status, and reports zero duration.
                _ucid[button.C9RefNum] = Guid.NewGuid().ToString();
                _callStatuses[button.C9RefNum] = callStatus;
                _duration[button.C9RefNum] = DateTime.Now;
                callStatus.CallDurationMillis = 0;
            }
            else
            {
                // Uses the start time stored when the call began; if none was stored, the call is
                // tracked from now.
                if (!_duration.TryGetValue(button.C9RefNum, out var startTime))
                {
                    // This also keeps the _ucid lookup below from failing, for example when the
                    // call began while CanSend was false and nothing was stored.
                    _ucid[button.C9RefNum] = Guid.NewGuid().ToString();
                    _duration[button.C9RefNum] = startTime = DateTime.Now;
                }
                callStatus.CallDurationMillis = (long)(DateTime.Now - startTime).TotalMilliseconds;
            }
            
            // Generic property
            callStatus.TsNow = _refreshLoginService.LocalTimeEpochMs;
            // A delete reports Idle with reason C and adds no active users, but still gets the
            // common properties set below.
            if (isDelete)
            {
                callStatus.CallStatusCode = StatusCode.Idle;
                callStatus.StatusChangeCode = StatusReason.C;
            }  
            else
            {
                // Get CTI status
                var ctiChange = CtiShoutDownStateMachine.GetStatus(new CtiShoutDownStatePreconditions(previousState, currentState));
                if (Enum.IsDefined(typeof(StatusCode), ctiChange.StatusCode) && Enum.IsDefined(typeof(StatusReason), ctiChange.StatusReason))
                {
                    callStatus.CallStatusCode = (StatusCode)ctiChange.StatusCode;
                    callStatus.StatusChangeCode = (StatusReason)ctiChange.StatusReason;
                }
                else
                {
                    // An undefined code or reason throws here, leaving this C9RefNum's records in
                    // place.
                    throw new Exception($"Invalid ShoutDown callStatusTransition PreviousState {previousState} CurrentState {currentState} StatusCode: {ctiChange.StatusCode} StatusReason {ctiChange.StatusReason}");
                }

                // Sanitize active peers
                var activePeers = socketObject.NonGatewaySessions().ToArray();
                // The local user is the first session whose Unamef matches the button user's name,
                // ignoring case. If none matches, me is null and every session is kept.
                var me = activePeers.FirstOrDefault(x => x.Unamef.Equals(button.UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase));
                // Removes only that one session object; other sessions with the same name remain,
                // and each kept peer is marked as far end.
                foreach (var item in activePeers.Where(s => s != me).ToList())
                {
                    // A Gid that does not parse as a long gives GroupId -1; talking means Mic
                    // equals "on" exactly.
                    var extendedCollabPeer = long.TryParse(item.Gid, out var groupId);
                    callStatus.ActiveUsers.Add(new ActiveUser
                    {
                        GroupId = extendedCollabPeer ? groupId : -1,
                        IsFarEnd = true,
                        IsTalking = item.Mic == "on",
                        UserId = item.Uid,
                    });
                }
            }

            // Always update certain parameters
            callStatus.Device = button.AudioDeviceType.ToShortString();
            callStatus.ButtonLabel = button.ButtonLabel;
            callStatus.UcIdTs = _ucid[button.C9RefNum];
            callStatus.CallProperties["userSpeakerOn"] = true.TriStateBool();
            // The mic is reported on only in the IBusy or AllBusy states. The speaker is always
            // on, while private and onMute carry the tri-state value for null.
            callStatus.CallProperties["userMicOn"] = (currentState.IsIBusy || currentState.IsAllBusy).TriStateBool();
            callStatus.CallProperties["private"] = ((bool?)null).TriStateBool();
            callStatus.CallProperties["onMute"] = ((bool?)null).TriStateBool();

            // Reset if call is terminated
            if (currentState.IsActive || currentState.IsOffline)
            {
                // Removing the records here clears the call id and start time, but a sent status
                // is still written back below.
                _ucid.Remove(button.C9RefNum);
                _callStatuses.Remove(button.C9RefNum);
                _duration.Remove(button.C9RefNum);
            }

            // Send update if call status has changes
            if (CallStatusExtension.HasChanges(previousStatus, callStatus))
            {
                // Unlike the CDT uploader, the status is stored even after termination, so the
                // next call's first update is compared against the previous call's final status.
                _callStatuses[button.C9RefNum] = callStatus;
                remoteControllerManager.Send(callStatus);
            }
        }
        
        /// <summary>
        /// Returns the stored status, or null if none is tracked; nothing new is built.
        /// </summary>
        public CallStatus GenerateStatusUpdate(string c9Ref)
        {
            _callStatuses.TryGetValue(c9Ref, out var callStatus);
            return callStatus;
        }
    }
}
