/*
 * Turns intercom state transitions into the activity records of one compliance call record.
 * Process maps each previous-to-current state pair to a start, connect, ptt or stop record, and
 * returns true when the transition ends the episode. ShouldForceTerminate checks whether the
 * record must close early because of a device change, a recording file change or an answer on
 * another device. ForceTerminate marks the record ended, adds a stop record and returns a
 * ComplianceCallRecordTerminationResult. Process reads the reason from a result of that type to
 * choose how a record opens. AddActivityRecord fills in the record's recording details from the
 * first non-stop record that carries a file name.
 */
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.Intercom.Compliance;
using C9Logging.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Compliance;
using C9StateMachine;
using DrameNix.Common.Components.Logging;

namespace C9CallTypes.Intercom.Compliance
{
	public class IntercomComplianceCallRecord : ComplianceCallRecordBase<IntercomComplianceRequest, IntercomState>
	{
		public IntercomComplianceCallRecord(IntercomComplianceCall parentCall, IntercomComplianceRequest request, string timeStamp)
			: base(parentCall, request, timeStamp)
		{
		}

		public override bool Process(IntercomComplianceRequest request, ComplianceCallTerminationResult<IntercomComplianceRequest, IntercomState> callTerminationResult, ComplianceCallRecordTerminationResult<IntercomComplianceRequest, IntercomState> crTerminationResult)
		{
			// Empty defaults; every branch that reaches the final add sets both values, and all
			// other branches return first.
			var arType = string.Empty;
			var crEvent = string.Empty;
			var endEpisode = false;

			// Answering a ring on a device other than the default device must be recorded as dev=start,crICM=connect,crEvent=AnsweredOnNonDefaultDevice
			if (crTerminationResult != null && crTerminationResult.TerminationReason == ComplianceForceTerminationReason.TerminateAsAnsweredOnNonDefaultDevice)
			{
				// This case writes two records: a start tagged AnsweredOnNonDefaultDevice here,
				// then a connect carrying the state code at the end of the method.
				AddActivityRecord(request, GetActivityRecord(this, request, "start", "AnsweredOnNonDefaultDevice", request.RefreshLoginService.LocalTimeEpochMs.ToString(), request.RefreshLoginService.ServerTimeEpochMs, request.RefreshLoginService.ServerRoundtripMs));
				arType = "connect";
				crEvent = GetCrEvent(request);
			}
			else if (crTerminationResult != null && crTerminationResult.TerminationReason == ComplianceForceTerminationReason.TerminateAsDeviceChange)
			{
				// A record opened after a device toggle starts with event toggleDevice rather than
				// Received or Initiated.
				arType = "start";
				crEvent = "toggleDevice";
			}
			else if (crTerminationResult != null && (crTerminationResult.TerminationReason == ComplianceForceTerminationReason.TerminateAsRecordingRotation || crTerminationResult.TerminationReason == ComplianceForceTerminationReason.TerminateAsUnexpectedRecordingChange))
			{
				// Planned rotation and unexpected change both open the new record with the same
				// recFileChg event.
				arType = "start";
				crEvent = "recFileChg";
			}
			else if (request.PreviousState.IsNonBusy() && request.CurrentState.IsRinging())
			{
				arType = "start";
				// Start of a ring; the event says whether the call was Initiated or Received.
				crEvent = GetStartCrEvent(request);
			}
			else if (request.PreviousState.IsNonBusy() && request.CurrentState.IsBusy())
			{
				// Going straight from idle to busy skips ringing, so the start record is written
				// here and the connect record follows at the end. One request therefore yields two
				// records.
				AddActivityRecord(request, GetActivityRecord(
					this,
					request,
					"start",
					GetStartCrEvent(request),
					request.RefreshLoginService.LocalTimeEpochMs.ToString(),
					request.RefreshLoginService.ServerTimeEpochMs,
					request.RefreshLoginService.ServerRoundtripMs));

				arType = "connect";
				crEvent = GetCrEvent(request);
			}
			else if (request.PreviousState.IsRinging() && request.CurrentState.IsBusy())
			{
				// AutoRing can go straight to CRING so account for this
				arType = ActivityRecords.Any() ? "connect" : "start";
				// The state code shows which side holds the line once the call connects.
				crEvent = GetCrEvent(request);
			}
			else if (request.PreviousState.IsRinging() && request.CurrentState.IsNonBusy())
			{
				// A second ring-to-idle transition after the record ended adds nothing, but still
				// reports the episode as ended.
				if (IsEnded) return true;

				arType = "stop";
				// An unanswered ring ends as Missed when the previous state was URing, otherwise
				// as IncompleteRelease.
				crEvent = request.PreviousState.IsURing ? "Missed" : "IncompleteRelease";
				IsEnded = endEpisode = true;
			}
			else if (request.PreviousState.IsBusy() && request.CurrentState.IsNonBusy())
			{
				arType = "stop";
				// Release by this side (previous state IBusy) is UserRelease; any other busy state
				// counts as AutoRelease.
				crEvent = request.PreviousState.IsIBusy ? "UserRelease" : "AutoRelease";
				IsEnded = endEpisode = true;
			}
			else if (request.PreviousState.IsBusy() && request.CurrentState.IsRinging())
			{
				arType = "stop";
				crEvent = request.CurrentState.IsURing ? "UserRelease" : "AutoRelease";
				// IsEnded is set, but endEpisode stays false, so this stop record makes Process
				// return false.
				IsEnded = true;
			}
			else if (request.PreviousState.IsBusy() && request.CurrentState.IsBusy())
			{
				// Same state with the same users and mic settings adds no record. A change in
				// users or mic, even with an equal state, falls through to a ptt record.
				if (request.CurrentState.Equals(request.PreviousState) && UsersAndMicOnNotChanged(request))
				{
					// No change to state or state is unknown which indicates in-band signalling, do not record an AR
					return false;
				}

				// Handover from uBusy to iBusy or visa versa
				arType = "ptt";
				// The ptt record carries the new state code, for example "2" after a handover to
				// UBusy.
				crEvent = GetCrEvent(request);
			}
			else
			{
				// Transitions not listed above, such as idle to idle, add no record.
				return false;
			}

			AddActivityRecord(request, GetActivityRecord(
				this,
				request,
				arType,
				crEvent,
				request.RefreshLoginService.LocalTimeEpochMs.ToString(),
				request.RefreshLoginService.ServerTimeEpochMs,
				request.RefreshLoginService.ServerRoundtripMs));

			// True only for ring-to-idle and busy-to-idle transitions.
			return endEpisode;
		}

		public override ComplianceForceTerminationReason ShouldForceTerminate(IntercomComplianceRequest request)
		{
			// Reject requests received after this call record has terminated
			if (IsEnded)
			{
				// A record that has ended accepts no more requests.
				return ComplianceForceTerminationReason.AlreadyEnd;
			}

			// There should always have at least one activity record at this point
			if (ActivityRecords.Any() == false)
			{
				// A record with no activity records is reported as empty, not processed.
				return ComplianceForceTerminationReason.EmptyCallRecord;
			}

			if (request.PreviousState.IsBusy() && request.CurrentState.IsBusy())
			{
				// Detect and handle when channel changes from speaker to headset while still on call
				if (Device != request.SelfActiveAudioDevice)
				{
					// Checked before the recording file checks, so a device change wins when the
					// device and the file change together.
					return ComplianceForceTerminationReason.TerminateAsDeviceChange;
				}

				if (RecordingFile != request.RecordingFileName)
				{
					// Detect and handle when recording file is changed after: 1) user logs off, 2) Record New Recording is selected
					if (string.IsNullOrEmpty(RecordingFile) == false || string.IsNullOrEmpty(request.RecordingFileName) == false)
					{
						// A differing file leads to rotation only on log-off, and only when at
						// least one of the two names is non-empty.
						if (request.ComplianceRequestReason == ComplianceRequestReason.LogOff)
						{
							return ComplianceForceTerminationReason.TerminateAsRecordingRotation;
						}
					}
				}

				// If the session call already exists but with a different recording file name then something bad has happened
				if (RecordingFile != request.RecordingFileName)
				{
					// This catch should never happen, but if does it needs to be logged so the device sends a recording file name
					// somewhere in the system does not consistently coordinate changes to the recording file name
					if (string.IsNullOrEmpty(RecordingFile) == false || string.IsNullOrEmpty(request.RecordingFileName) == false)
					{
						// Reached only when the request reason is not LogOff, because the log-off
						// case has already returned above; the mismatch is logged at fatal level
						// before termination.
						new LogEventBuilder(request.LogService)
							.Message("Unexpected recording file rotation occurred")
							.Property("ComplianceRequestReason", request.ComplianceRequestReason.ToString())
							.Property("RequestRecordingFile", request.RecordingFileName ?? "<null>")
							.Property("CurrentRecordingFile", RecordingFile ?? "<null>")
							.Property("c9Ref", request.C9ReferenceNumber)
							.Property("UserName", request.UserName)
							.Fatal();

						return ComplianceForceTerminationReason.TerminateAsUnexpectedRecordingChange;
					}
				}
			}

			// Answering a ring on a device other than the default device must be recorded as start=dev,connect=icm,crEvent=AnsweredOnNonDefaultDevice
			if (request.PreviousState.IsURing && request.CurrentState.IsBusy() && Device != request.SelfActiveAudioDevice)
			{
				// Unlike the busy-to-busy device check, this one applies to an answer from URing;
				// the answered branch in Process then records it.
				return ComplianceForceTerminationReason.TerminateAsAnsweredOnNonDefaultDevice;
			}

			return ComplianceForceTerminationReason.None;
		}

		public override ComplianceCallRecordTerminationResult<IntercomComplianceRequest, IntercomState> ForceTerminate(IntercomComplianceRequest request, ComplianceForceTerminationReason terminationReason)
		{
			// The record is marked ended whatever the reason, including reasons that add no stop
			// record.
			IsEnded = true;

			var complianceCallRecordTerminated = new ComplianceCallRecordTerminationResult<IntercomComplianceRequest, IntercomState>
			{
				TerminationReason = terminationReason,
				TerminatedCallRecord = this
			};

			var crEvent = string.Empty;
			var addActivityRecord = false;
			// Reasons not listed here, such as None, NoCallRecord, EmptyCallRecord or AlreadyEnd,
			// only end the record and add nothing.
			switch (terminationReason)
			{
				case ComplianceForceTerminationReason.TerminateAsUnexpectedRecordingChange:
					addActivityRecord = true;
					crEvent = "recFileChg";
					break;
				case ComplianceForceTerminationReason.TerminateAsDeviceChange:
					addActivityRecord = true;
					crEvent = "toggleDevice";
					break;
				case ComplianceForceTerminationReason.TerminateAsRecordingRotation:
					addActivityRecord = true;
					crEvent = "recFileChg";
					break;
				case ComplianceForceTerminationReason.TerminateAsLoggingOff:
					addActivityRecord = true;
					// CompleteProcess is set only for log-off and unsubscribe; the other reasons
					// leave it at its default.
					complianceCallRecordTerminated.CompleteProcess = true;
					crEvent = "logoff";
					break;
				case ComplianceForceTerminationReason.TerminateAsUnsubscribe:
					addActivityRecord = true;
					complianceCallRecordTerminated.CompleteProcess = true;
					crEvent = "unsubscribed";
					break;
				case ComplianceForceTerminationReason.TerminateAsAnsweredOnNonDefaultDevice:
					addActivityRecord = true;
					crEvent = "AnsweredOnNonDefaultDevice";
					break;
			}

			if (addActivityRecord)
			{
				// Every force termination record is a stop record; only the event differs by
				// reason.
				AddActivityRecord(request, GetActivityRecord(this, request, "stop", crEvent,
					request.RefreshLoginService.LocalTimeEpochMs.ToString(), request.RefreshLoginService.ServerTimeEpochMs,
					request.RefreshLoginService.ServerRoundtripMs));
			}

			return complianceCallRecordTerminated;
		}

		protected override void AddActivityRecord(IntercomComplianceRequest request, IComplianceActivityRecord<IntercomComplianceRequest, IntercomState> activityRecord)
		{
			// A null record is ignored, and listeners are not told.
			if (activityRecord == null)
				return;

			// Hydrate the call record recording file if not already set
			if (activityRecord.Cr.Equals("stop") == false && string.IsNullOrEmpty(RecordingFile) && string.IsNullOrEmpty(request.RecordingFileName) == false)
			{
				// Recording details are copied once, from the first non-stop record whose request
				// has a file name; later file names never overwrite them here.
				RecordingChannelizedMode = request.RecordingChannelizedMode;
				RecordingFile = request.RecordingFileName;
				IsRecorded = request.IsRecorded;
			}

			// The cast throws if the record is not an IntercomComplianceActivityRecord or one of
			// its subtypes.
			ActivityRecords.Add((IntercomComplianceActivityRecord)activityRecord);

			// Notify listeners
			request.Listener.OnActivityRecordCreated<IntercomComplianceRequest, IntercomState>(activityRecord);
		}

		/// <summary>
		/// Determins if the MIC state or list of users have changed between state transitions
		/// </summary>
		private static bool UsersAndMicOnNotChanged(IntercomComplianceRequest request)
		{
			// If either snapshot is missing, the result is false, which Process treats as a change
			// and records as ptt.
			if (request.CurrentSocketObject == null || request.PreviousSocketObject == null) return false;

			// Gateway sessions are left out, and a null session list counts as empty.
			var curSessions = request.CurrentSocketObject.Sessions.ExcludeGateway()?.ToList() ?? new List<Session>();
			var previousSessions = request.PreviousSocketObject.Sessions.ExcludeGateway()?.ToList() ?? new List<Session>();

			// Example: previous {A mic on, B mic off}, current {A mic on, B mic on}. The counts
			// match, but no previous session matches B's uid with mic on, so the result is false.
			return curSessions.Count == previousSessions.Count && curSessions.All(cs => previousSessions.Any(ps => ps.Uid == cs.Uid && ps.Mic == cs.Mic));
		}

		/// <summary>
		/// Codes: IBusy 1, UBusy 2, AllBusy 3, any other state 0, checked in that order.
		/// </summary>
		private static string GetCrEvent(IntercomComplianceRequest request)
		{
			// This is used to specify the initial state
			if (request.CurrentState.IsIBusy)
			{
				return "1";
			}
			if (request.CurrentState.IsUBusy)
			{
				return "2";
			}
			if (request.CurrentState.IsAllBusy)
			{
				return "3";
			}
			return "0";
		}
		
		private static string GetStartCrEvent(IntercomComplianceRequest request)
		{
			return IsOutgoingCall(request) ? "Initiated" : "Received";
		}
		
		private static bool IsOutgoingCall(IntercomComplianceRequest request)
		{
			// A dynamic request states its own direction; otherwise IRing or IBusy in the current
			// state marks the call as outgoing.
			var dynRequest = request as DynamicIntercomComplianceRequest;
			if (dynRequest == null) return request.CurrentState.IsIRing || request.CurrentState.IsIBusy;
			return dynRequest.IsOutGoing;
		}

		private static IntercomComplianceActivityRecord GetActivityRecord(IComplianceCallRecord<IntercomComplianceRequest, IntercomState> parentCallRecord, IntercomComplianceRequest request, string cr, string crEvent, string timeStampNow, long serverTimeEpoch, long serverRoundtrip)
		{
			// A dynamic request always gets the dynamic activity record type; any other request
			// gets the plain intercom record.
			var dynRequest = request as DynamicIntercomComplianceRequest;
			if (dynRequest != null)
				return new DynamicIntercomComplianceActivityRecord(parentCallRecord, dynRequest, cr, crEvent, timeStampNow, serverTimeEpoch, serverRoundtrip);

			return new IntercomComplianceActivityRecord(parentCallRecord, request, cr, crEvent, timeStampNow, serverTimeEpoch, serverRoundtrip);
		}
	}
}
