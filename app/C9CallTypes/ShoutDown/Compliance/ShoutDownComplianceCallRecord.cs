/*
 * Tracks one compliance call record for a shout-down line and turns each state-change request into
 * activity records. Each record carries an event code, a start or stop action, a recording status
 * and lists of online and active users. Process classifies the move between the previous and
 * current busy states, or an incoming forced-termination result, and returns true only when a
 * busy-to-idle change ends the record. ShouldForceTerminate decides whether an open record must
 * close because the audio device or recording file changed. ForceTerminate then marks the record
 * ended and, for the reasons it lists, writes a closing activity record.
 */
using System;
using C9Logging.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Compliance;
using DrameNix.Common.Components.Logging;
using C9StateMachine;
using System.Collections.Generic;
using System.Linq;

namespace C9CallTypes.ShoutDown.Compliance
{
    public class
        ShoutDownComplianceCallRecord : DrameNix.Common.Compliance.ComplianceCallRecordBase<ShoutDownComplianceRequest,
            ShoutDownState>
    {
        public ShoutDownComplianceCallRecord(ShoutDownComplianceCall parentCall, ShoutDownComplianceRequest request,
            string timeStamp)
            : base(parentCall, request, timeStamp)
        {
        }

        /// <summary>
        /// Branches are tried in this order: a device-change termination result, a recording
        /// rotation or unexpected-change result, idle to busy, busy to idle, then busy to busy. Any
        /// other transition adds no record and returns false.
        /// </summary>
        public override bool Process(ShoutDownComplianceRequest request,
            ComplianceCallTerminationResult<ShoutDownComplianceRequest, ShoutDownState> callTerminationResult,
            ComplianceCallRecordTerminationResult<ShoutDownComplianceRequest, ShoutDownState> crTerminationResult)
        {
            string crEvent = string.Empty;
            string startAction = string.Empty;
            string stopAction = string.Empty;
            string recordingStatus = string.Empty;
            string onlineUser = GetOnlineUsers(request);
            string activeUser = GetActiveUsers(request);

            bool isEnded = false;

            // crTerminationResult may be null. A non-null forced-termination result takes
            // precedence over the state comparison, so the record written under it carries
            // ToggleDevice or RecordingFileChange status.
            if (crTerminationResult != null &&
                crTerminationResult.TerminationReason == ComplianceForceTerminationReason.TerminateAsDeviceChange)
            {
                crEvent = BusyToCrEvent(request);
                recordingStatus = RecordingStatus.ToggleDevice;
                startAction = StartAction.ToggleDevice;
            }
            else if (crTerminationResult != null &&
                     (crTerminationResult.TerminationReason ==
                      ComplianceForceTerminationReason.TerminateAsRecordingRotation ||
                      crTerminationResult.TerminationReason ==
                      ComplianceForceTerminationReason.TerminateAsUnexpectedRecordingChange))
            {
                crEvent = BusyToCrEvent(request);
                recordingStatus = RecordingStatus.RecordingFileChange;
            }
            else if (request.PreviousState.IsShoutDownNoneBusyState(request.PreviousIsGatewayUBusySignaledOnly) &&
                     request.CurrentState.IsShoutDownBusyState(request.IsGatewayUBusySignaledOnly))
            {
                crEvent = BusyToCrEvent(request);
                startAction = ObtainStartAction(request);
            }
            else if (request.PreviousState.IsShoutDownBusyState(request.PreviousIsGatewayUBusySignaledOnly) &&
                     request.CurrentState.IsShoutDownNoneBusyState(request.IsGatewayUBusySignaledOnly))
            {
                crEvent = BusyToCrEvent(request);
                stopAction = ObtainStopAction(request);
                // The IsEnded property makes later ShouldForceTerminate calls report AlreadyEnd,
                // and the local flag becomes this method's return value.
                IsEnded = true;
                isEnded = true;
            }
            else if (request.PreviousState.IsShoutDownBusyState(request.PreviousIsGatewayUBusySignaledOnly) &&
                     request.CurrentState.IsShoutDownBusyState(request.IsGatewayUBusySignaledOnly))
            {
                // A record with no activity yet gets a start action even when its first request is
                // busy to busy.
                if (!ActivityRecords.Any())
                {
                    startAction = ObtainStartAction(request);
                }

                // For an unchanged state, the user's own session is removed from both lists, and a
                // null from ExcludeUser becomes an empty list. If
                // AreSessionListsSameWithSameMicsOn reports the lists as matching, the request is
                // ignored and no repeat record is written.
                if (request.CurrentState == request.PreviousState)
                {
                    List<Session> previousSessions =
                        (request.PreviousSocketObject.GetShoutDownRingDownValidSessions()
                            .ExcludeUser(request.UserName)?.ToList()
                         ?? Enumerable.Empty<Session>().ToList());

                    List<Session> currentSessions =
                        (request.CurrentSocketObject.GetShoutDownRingDownValidSessions()
                            .ExcludeUser(request.UserName)?.ToList()
                         ?? Enumerable.Empty<Session>().ToList());

                    if (AreSessionListsSameWithSameMicsOn(previousSessions, currentSessions))
                    {
                        return false;
                    }
                }

                crEvent = BusyToCrEvent(request);
            }
            else
            {
                return false;
            }

            // Generate Log
            ShoutDownComplianceActivityRecord ar = new ShoutDownComplianceActivityRecord(this, request, crEvent,
                recordingStatus,
                request.RefreshLoginService.LocalTimeEpochMs.ToString(), request.RefreshLoginService.ServerTimeEpochMs,
                request.RefreshLoginService.ServerRoundtripMs, startAction, stopAction, onlineUser, activeUser);
            AddActivityRecord(request, ar);

            return isEnded;
        }

        /// <summary>
        /// Checks run in order: already ended, no activity records yet, then, for busy-to-busy
        /// requests only, a changed audio device before a changed recording file. A file pair that
        /// differs but is null and empty counts as no change. A differing file with reason
        /// StartRecording gives TerminateAsRecordingRotation. Any other reason logs a Fatal event
        /// with both file names and gives TerminateAsUnexpectedRecordingChange.
        /// </summary>
        public override ComplianceForceTerminationReason ShouldForceTerminate(ShoutDownComplianceRequest request)
        {
            if (IsEnded)
            {
                return ComplianceForceTerminationReason.AlreadyEnd;
            }

            if (!ActivityRecords.Any())
            {
                return ComplianceForceTerminationReason.EmptyCallRecord;
            }

            if (request.PreviousState.IsShoutDownBusyState(request.PreviousIsGatewayUBusySignaledOnly) &&
                request.CurrentState.IsShoutDownBusyState(request.IsGatewayUBusySignaledOnly))
            {
                if (Device != request.SelfActiveAudioDevice)
                {
                    return ComplianceForceTerminationReason.TerminateAsDeviceChange;
                }

                if (RecordingFile != request.RecordingFileName)
                {
                    if (!(string.IsNullOrEmpty(RecordingFile) && string.IsNullOrEmpty(request.RecordingFileName)))
                    {
                        if (request.ComplianceRequestReason == ComplianceRequestReason.StartRecording)
                        {
                            return ComplianceForceTerminationReason.TerminateAsRecordingRotation;
                        }
                    }
                }

                if (RecordingFile != request.RecordingFileName)
                {
                    if (!(string.IsNullOrEmpty(RecordingFile) && string.IsNullOrEmpty(request.RecordingFileName)))
                    {
                        new LogEventBuilder(request.LogService).Message(
                                $"Unexpected recording file rotation occurred")
                            .Property(
                                "ComplianceRequestReason",
                                request.ComplianceRequestReason.ToString())
                            .Property("RequestRecordingFile", request.RecordingFileName ?? "<null>")
                            .Property("CurrentRecordingFile", RecordingFile ?? "<null>")
                            .Property("c9Ref", request.C9ReferenceNumber)
                            .Property("UserName", request.UserName)
                            .Fatal();
                        return ComplianceForceTerminationReason.TerminateAsUnexpectedRecordingChange;
                    }
                }
            }

            return ComplianceForceTerminationReason.None;
        }

        /// <summary>
        /// IsEnded is set first, so later ShouldForceTerminate calls return AlreadyEnd. Only the
        /// five listed reasons add a closing activity record, each with event "0" and an empty
        /// start action. Other reasons return the result without a record. LoggingOff and
        /// Unsubscribe also set CompleteProcess on the result.
        /// </summary>
        public override ComplianceCallRecordTerminationResult<ShoutDownComplianceRequest, ShoutDownState>
            ForceTerminate(ShoutDownComplianceRequest request,
                ComplianceForceTerminationReason terminationReason)
        {
            IsEnded = true;

            ComplianceCallRecordTerminationResult<ShoutDownComplianceRequest, ShoutDownState> crTerminationResult =
                new ComplianceCallRecordTerminationResult<ShoutDownComplianceRequest, ShoutDownState>
                {
                    TerminationReason = terminationReason,
                    TerminatedCallRecord = this
                };

            string crEvent = string.Empty;
            string recordingStatus = string.Empty;
            bool logAttemptingToTerminateCallForUserReason = false;
            string stopAction = string.Empty;
            switch (terminationReason)
            {
                case ComplianceForceTerminationReason.TerminateAsUnexpectedRecordingChange:
                    logAttemptingToTerminateCallForUserReason = true;
                    recordingStatus = "recFileChg";
                    crEvent = "0";
                    break;
                case ComplianceForceTerminationReason.TerminateAsDeviceChange:
                    logAttemptingToTerminateCallForUserReason = true;
                    recordingStatus = "toggleDevice";
                    stopAction = "toggleDevice";
                    crEvent = "0";
                    break;
                case ComplianceForceTerminationReason.TerminateAsRecordingRotation:
                    logAttemptingToTerminateCallForUserReason = true;
                    recordingStatus = "recFileChg";
                    crEvent = "0";
                    break;
                case ComplianceForceTerminationReason.TerminateAsLoggingOff:
                    logAttemptingToTerminateCallForUserReason = true;
                    recordingStatus = "logoff";
                    crEvent = "0";
                    stopAction = "UserRelease";
                    crTerminationResult.CompleteProcess = true;
                    break;
                case ComplianceForceTerminationReason.TerminateAsUnsubscribe:
                    logAttemptingToTerminateCallForUserReason = true;
                    recordingStatus = "unsubscribed";
                    crEvent = "0";
                    stopAction = "UserRelease";
                    crTerminationResult.CompleteProcess = true;
                    break;
            }

            if (logAttemptingToTerminateCallForUserReason)
            {
                string onlineUser = GetOnlineUsers(request);
                string activeUser = GetActiveUsers(request);

                ShoutDownComplianceActivityRecord ar = new ShoutDownComplianceActivityRecord(this, request, crEvent,
                    recordingStatus,
                    request.RefreshLoginService.LocalTimeEpochMs.ToString(),
                    request.RefreshLoginService.ServerTimeEpochMs,
                    request.RefreshLoginService.ServerRoundtripMs, string.Empty, stopAction, onlineUser, activeUser);
                AddActivityRecord(request, ar);
            }

            return crTerminationResult;
        }

        /// <summary>
        /// Skips sessions with CType 6 and formats each remaining session as name(uid), adding a
        /// trailing * when Mic is "on", then joins them with semicolons. For example, ann with uid
        /// 5 and her mic on, followed by bob with uid 7, gives "ann(5)*;bob(7)".
        /// </summary>
        private string GetOnlineUsers(ShoutDownComplianceRequest request)
        {
            var onlineList = request.CurrentSocketObject.GetShoutDownRingDownValidSessions()
                .Where(s => s.CType != 6)
                .Select(x => $"{x.Uname}({x.Uid})" + (string.Equals(x.Mic, "on") ? "*" : ""));
            return string.Join(";", onlineList);
        }

        /// <summary>
        /// Lists only the names of sessions whose Mic is "on", joined by semicolons. It applies no
        /// CType filter, so it can include sessions that GetOnlineUsers leaves out.
        /// </summary>
        private string GetActiveUsers(ShoutDownComplianceRequest request)
        {
            var activeList = request.CurrentSocketObject.GetShoutDownRingDownValidSessions()
                .Where(x => string.Equals(x.Mic, "on"))
                .Select(x => x.Uname);
            return string.Join(";", activeList);
        }

        /// <summary>
        /// Codes follow the order of the checks. A UBusy state counts only when the gateway did not
        /// signal it alone. A state flagged both IBusy and AllBusy yields "1" because IBusy is
        /// checked first. No match gives "0".
        /// </summary>
        private string BusyToCrEvent(ShoutDownComplianceRequest request)
        {
            if (request.CurrentState.IsUBusy && !request.IsGatewayUBusySignaledOnly)
            {
                return "2";
            }

            if (request.CurrentState.IsIBusy)
            {
                return "1";
            }

            if (request.CurrentState.IsAllBusy)
            {
                return "3";
            }

            return "0";
        }

        /// <summary>
        /// An IBusy or AllBusy state gives Initiated, and any other busy state gives Answered.
        /// </summary>
        private string ObtainStartAction(ShoutDownComplianceRequest request)
        {
            return (request.CurrentState.IsIBusy || request.CurrentState.IsAllBusy)
                ? "Initiated"
                : "Answered";
        }

        /// <summary>
        /// Unsubscribe requests end as UserRelease. Otherwise the latest ptt record with event "3"
        /// is found, and the first ptt record after it with event "1" or "2" decides the action:
        /// "1" gives AutoRelease and "2" gives UserRelease.
        /// </summary>
        private string ObtainStopAction(ShoutDownComplianceRequest request)
        {
            if (request.ComplianceRequestReason == ComplianceRequestReason.Unsubscribe)
            {
                return "UserRelease";
            }

            // Look for PttOnRequest event
            IComplianceActivityRecord<ShoutDownComplianceRequest, ShoutDownState> pttOnRequest = ActivityRecords
                .LastOrDefault(ar => ar.Cr == "ptt" && ar.CrEvent == "3");
            if (pttOnRequest != null)
            {
                int pttOnRequestIndex = ActivityRecords.IndexOf(pttOnRequest);
                IComplianceActivityRecord<ShoutDownComplianceRequest, ShoutDownState> pttResult = ActivityRecords
                    .Skip(pttOnRequestIndex + 1)
                    .FirstOrDefault(ar => ar.Cr == "ptt" && (ar.CrEvent == "1" || ar.CrEvent == "2"));
                if (pttResult != null)
                {
                    return (pttResult.CrEvent == "1" ? "AutoRelease" : "UserRelease");
                }

                // With no later ptt result, the action depends on whether the current state is
                // still active.
                if (!request.CurrentState.IsActive)
                {
                    return "AutoRelease";
                }

                return "UserRelease";
            }

            // Without a ptt request, a previous IBusy or AllBusy state uses the same active check.
            // A previous UBusy state gives AutoRelease, and anything else gives UserRelease.
            if (request.PreviousState.IsIBusy || request.PreviousState.IsAllBusy)
            {
                if (!request.CurrentState.IsActive)
                {
                    return "AutoRelease";
                }

                return "UserRelease";
            }

            if (request.PreviousState.IsUBusy)
            {
                return "AutoRelease";
            }

            return "UserRelease";
        }
    }
}
