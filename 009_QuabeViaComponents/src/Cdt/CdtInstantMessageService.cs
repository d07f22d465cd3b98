/*
 * Builds JSON instant messages for line appearance locks, conferences, transfers, tones and
 * recording, and sends each one through the gateway service to a peer addressed by a name, a pid
 * and a socket id. Single-target methods log the request and return the gateway's send result, or
 * -1 when that result is null. The SFU branch of RequestConference, RequestUnsupervisedConference
 * and DisconnectSfu instead loop over request.SfuSocketIds and return 0 whatever the sends return.
 * Conference actions travel as lower-case strings produced by GetActionString.
 */
using System.Collections.Generic;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Gateway.CdtJson;
using DrameNix.Common.Components.Gateway.RtcJson;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.Cdt
{
	public class CdtInstantMessageService : ICdtInstantMessageService
	{
		private readonly ILogService _logService;
		private readonly IGatewayService _gatewayService;

		/// <summary>
		/// Reason value placed in a lock request when the request comes from a call history entry.
		/// </summary>
		public const string Redial = "Redial";

		public CdtInstantMessageService(ILogService logService, IGatewayService gatewayService)
		{
			_logService = logService;
			_gatewayService = gatewayService;
		}

		/// <summary>
		/// Asks the peer holding the appearance to lock it for lockRequestTimeSec seconds, which is
		/// 5 by default. A null preferred name becomes an empty string. When redialFrom is given,
		/// the reason is Redial and the note carries its button label; otherwise the reason is
		/// empty and the note is null. The send reads request.Extension.SocketId directly, so
		/// Extension must be set, even though the log line tolerates null.
		/// </summary>
		public int RequestLockLA(CdtExtensionAppearanceRequest request, ICallHistoryEntry redialFrom, string preferredAppearanceVcName = "", int lockRequestTimeSec = 5)
		{
			var json = new LockAppearance
			{
				Im = "lockAppearance",
				VcName = preferredAppearanceVcName??string.Empty,
				LockRequestTimeSec = lockRequestTimeSec,
				Ref = request.C9RefNum,
				Reason = redialFrom != null ? Redial : string.Empty,
				Note = redialFrom?.ButtonLabel,
			}.ToJson();

			_logService.Info("Sending IM for Line Appearace Request id:" + request.C9RefNum + " ref:" + request.RequestId + " socket:" + request.Extension?.SocketId);
			return _gatewayService.SendMessageToPeer(request.VcName, string.Empty, request.Extension.SocketId, json).GetValueOrDefault(-1);
		}

		public int RequestConference(CdtCompleteConferenceTransferRequest request)
		{
			// In SFU mode, each entry is keyed by peer name. Every channel is muted and its volume
			// set to 0 before any message decision, so every listed channel is silenced whether or
			// not it gets a message.
			if(request.SfuMode != ConfSfu.None)
			{
				foreach (var socket in request.SfuSocketIds)
				{
					_gatewayService.MuteChannel(socket.Key, true);
					_gatewayService.DirectSetChannelVolume(socket.Key, 0);
					// Only entries whose Message is still null receive a CompleteConference. That
					// message carries the conference id and the entry's SFU socket id, with the
					// entry's own pid as supervisor.
					if (socket.Value.Message == null)
					{
						var json = new CompleteConference
						{
							Ref = request.RequestId,
							CdtConferenceAction = CdtInstantMessageService.GetActionString(request.ConferenceAction),
							Supervisor = socket.Value.MePid,
							Base = request.LegOneModel.C9RefNum,
							Target = socket.Key,
							ConfId = request.ConferenceId,
							SfuSocketId = socket.Value.SfuSocketId,
						}.ToJson();

						_gatewayService.SendMessageToPeer(socket.Key, socket.Value.ConfPid, socket.Value.ConfSocketId, json);
					}
				}

				return 0;
			}
			else
			{
				// Non-SFU path: builds a single request naming leg one as base, leg two as target,
				// and leg one's own pid as supervisor, and sends it to leg one's conference
				// session.
				var message = new CompleteConference
				{
					Ref = request.RequestId,
					CdtConferenceAction = CdtInstantMessageService.GetActionString(request.ConferenceAction),
					Supervisor = request.LegOneModel.Me.Pid,
					Base = request.LegOneModel.C9RefNum,
					Target = request.LegTwoModel.C9RefNum
				};
				var json = message.ToJson();

				_logService.Info("Sending IM for Conference Request leg1:" + request.LegOneModel.C9RefNum + " leg2:" + request.LegTwoModel?.C9RefNum + " ref:" + request.RequestId
					+ " sup:" + message.Supervisor + " socket:" + request.LegOneModel.ConferenceSession.SocketId);

				return _gatewayService.SendMessageToPeer(request.LegOneModel.C9RefNum, request.LegOneModel.ConferenceSession.Pid, request.LegOneModel.ConferenceSession.SocketId, json).GetValueOrDefault(-1);
			}
		}

		/// <summary>
		/// Follows the same mute, silence and Message check as the SFU branch of RequestConference.
		/// The message names the meeting id and leg one's own socket id as source, instead of a
		/// supervisor and base.
		/// </summary>
		public int RequestUnsupervisedConference(CdtCompleteConferenceTransferRequest request)
		{
			foreach (var socket in request.SfuSocketIds)
			{
				_gatewayService.MuteChannel(socket.Key, true);
				_gatewayService.DirectSetChannelVolume(socket.Key, 0);
				if (socket.Value.Message == null)
				{
					var json = new CompleteUnsupervisedConference
					{
						Ref = request.RequestId,
						CdtConferenceAction = CdtInstantMessageService.GetActionString(request.ConferenceAction),
						Target = socket.Key,
						MeetingId = request.ConferenceId,
						SfuSocketId = socket.Value.SfuSocketId,
						SrcSocketId = request.LegOneModel.Me.SocketId
					}.ToJson();

					// Entries connected as the far end are sent an empty pid, so only the
					// conference socket id addresses them.
					_gatewayService.SendMessageToPeer(socket.Key, socket.Value.ConnectedAsFarend?string.Empty:socket.Value.ConfPid, socket.Value.ConfSocketId, json);
				}
			}

			return 0;
		}

		/// <summary>
		/// Asks to disconnect leg2 from its conference and names its leg one as base. Ref and
		/// Target are both leg2's own C9RefNum. A null ConferenceLegOne leaves Base null, but
		/// ConferenceSession must be set for the log line and the send.
		/// </summary>
		public int RequestSplitConferenceLeg(ICdtExtensionAppearanceModel leg2)
		{
			var json = new ConferenceSplit()
			{
				Ref = leg2.C9RefNum,
				CdtConferenceAction = CdtInstantMessageService.GetActionString(CdtConferenceAction.Disconnect),
				Base = leg2.ConferenceLegOne?.C9RefNum,
				Target = leg2.C9RefNum
			}.ToJson();

			_logService.Info("Sending IM for Conference Change Request id:" + leg2.C9RefNum + " ref:" + leg2.C9RefNum + " socket:"
				+ leg2.ConferenceSession.SocketId + " action: split");

			return _gatewayService.SendMessageToPeer(leg2.C9RefNum, leg2.ConferenceSession.Pid, leg2.ConferenceSession.SocketId, json).GetValueOrDefault(-1);
		}

		/// <summary>
		/// Disconnects the appearance from its last known meeting and gives this gateway
		/// connection's socket id as the source.
		/// </summary>
		public int RequestSplitUnsupervisedConferenceLeg(ICdtExtensionAppearanceModel appearance)
		{
			var json = new CompleteUnsupervisedConference()
			{
				Ref = appearance.C9RefNum,
				CdtConferenceAction = CdtInstantMessageService.GetActionString(CdtConferenceAction.DisconnectMeeting),
				MeetingId = appearance.LastKnownConferenceId,
				Target = appearance.C9RefNum,
				SrcSocketId = _gatewayService.SocketId
			}.ToJson();

			_logService.Info("Sending IM for Conference Change Request ref:" + appearance.C9RefNum + 
			" socket:" + appearance.ConferenceSession.SocketId +
			" meetingId: " + appearance.LastKnownConferenceId + 
			" action: disconnectmeeting");

			return _gatewayService.SendMessageToPeer(appearance.C9RefNum, appearance.ConferenceSession.Pid, appearance.ConferenceSession.SocketId, json).GetValueOrDefault(-1);
		}

		/// <summary>
		/// Sends one CompleteConference per SFU entry. Unlike the connect paths, it does not mute
		/// the channels and does not skip entries that already have a Message. The request's
		/// ConferenceAction supplies the action string.
		/// </summary>
		public int DisconnectSfu(CdtConferenceSplitRequest request)
		{
			foreach (var socket in request.SfuSocketIds)
			{
				var json = new CompleteConference
				{
					Ref = request.RequestId,
					CdtConferenceAction = CdtInstantMessageService.GetActionString(request.ConferenceAction),
					Supervisor = socket.Value.MePid,
					Base = request.LegOneModel.C9RefNum,
					Target = socket.Key,
					ConfId = request.ConferenceId,
					SfuSocketId = socket.Value.SfuSocketId
				}.ToJson();

				_gatewayService.SendMessageToPeer(socket.Key, socket.Value.ConfPid, socket.Value.ConfSocketId, json);
			}
			return 0;
		}

		/// <summary>
		/// An attended transfer targets leg two's C9RefNum, and a blind transfer targets its
		/// far-end number, so leg two must be set either way. The message goes to leg one's gateway
		/// session rather than its conference session, with an empty pid.
		/// </summary>
		public int RequestTransfer(CdtCompleteConferenceTransferRequest request, bool attended)
		{
			var json = new CompleteTransfer
			{
				Ref = request.RequestId,
				VcName = request.LegOneModel.C9RefNum,
				Type = attended ? "attendedTransfer" : "blindTransfer",
				Target = attended ? request.LegTwoModel.C9RefNum : request.LegTwoModel.FarendNumber, 
			}.ToJson();

			_logService.Info("Sending IM for Transfer Request leg1:" + request.LegOneModel?.C9RefNum + " leg2:" + request.LegTwoModel?.C9RefNum + " ref:" 
				+ request.RequestId + " socket:" + request.LegOneModel?.GatewaySession.SocketId);


			return _gatewayService.SendMessageToPeer(request.LegOneModel.C9RefNum, string.Empty, request.LegOneModel.GatewaySession.SocketId, json).GetValueOrDefault(-1);
		}

		/// <summary>
		/// Puts the pid of the leg's gateway session into the message, but routes the message
		/// through the leg's conference session.
		/// </summary>
		public int RequestConferenceChange(CdtConferenceChangeRequest request)
		{
			var json = new ConferenceChange()
			{
				Ref = request.RequestId,
				CdtConferenceAction = CdtInstantMessageService.GetActionString(request.ConferenceAction),
				Pid = request.LegToChangeModel.GatewaySession.Pid,
				Target = request.LegToChangeModel.C9RefNum,
			}.ToJson();

			_logService.Info("Sending IM for Conference Change Request id:" + request.LegToChangeModel?.C9RefNum + " ref:" + request.RequestId + " socket:" 
					+ request.LegToChangeModel?.ConferenceSession.SocketId);

			return _gatewayService.SendMessageToPeer(request.LegToChangeModel.C9RefNum, request.LegToChangeModel.ConferenceSession.Pid, request.LegToChangeModel.ConferenceSession.SocketId, json).GetValueOrDefault(-1);
		}
		
		/// <summary>
		/// Asks leg one's conference to play FileName at Volume. Both values are passed through as
		/// given.
		/// </summary>
		public int RequestPlayTone(CdtConferencePlayToneRequest request)
		{
			var json = new ConferencePlayTone()
			{
				Ref = request.RequestId,
				Pid = request.LegOneModel.Me.Pid,
				Target = request.LegOneModel.C9RefNum,
				FileName = request.FileName,
				Volume = request.Volume
			}.ToJson();

			_logService.Info("Sending IM for Conference Play Tone Request id:" + request.LegOneModel?.C9RefNum + " ref:" + request.RequestId + " socket:"
					+ request.LegOneModel?.ConferenceSession.SocketId);

			return _gatewayService.SendMessageToPeer(request.LegOneModel.C9RefNum, request.LegOneModel.ConferenceSession.Pid, request.LegOneModel.ConferenceSession.SocketId, json).GetValueOrDefault(-1);
		}

		/// <summary>
		/// Sets the recording flag for the meeting that leg one's own participant belongs to.
		/// </summary>
		public int RequestUpdateRecording(CdtConferenceUpdateRecordingRequest request)
		{
			var json = new ConferenceUpdateRecording()
			{
				Ref = request.RequestId,
				Pid = request.LegOneModel.Me.Pid,
				Target = request.LegOneModel.C9RefNum,
				MeetingId = request.LegOneModel.Me.MeetingId,
				Recording = request.Recording
			}.ToJson();

			_logService.Info("Sending IM for Conference Update Recording Request id:" + request.LegOneModel?.C9RefNum + " ref:" + request.RequestId + " socket:"
					+ request.LegOneModel?.ConferenceSession.SocketId);

			return _gatewayService.SendMessageToPeer(request.LegOneModel.C9RefNum, request.LegOneModel.ConferenceSession.Pid, request.LegOneModel.ConferenceSession.SocketId, json).GetValueOrDefault(-1);
		}

		/// <summary>
		/// Gives instance access to the static GetActionString mapping.
		/// </summary>
		public string GetActionStringByEnum(CdtConferenceAction e)
		{
			return GetActionString(e);
		}

		/// <summary>
		/// Maps each action to its lower-case message word; for example, ConnectSfu gives
		/// "connectsfu". A value outside the named members falls to the default case and returns
		/// null, which the message then carries as its action.
		/// </summary>
		public static string GetActionString(CdtConferenceAction e)
		{
			switch (e)
			{
				case CdtConferenceAction.Start:
					return "start";
				case CdtConferenceAction.Leave:
					return "leave";
				case CdtConferenceAction.Stop:
					return "stop";
				case CdtConferenceAction.Disconnect:
					return "disconnect";
				case CdtConferenceAction.Mute:
					return "mute";
				case CdtConferenceAction.UnMute:
					return "unmute";
				case CdtConferenceAction.ConnectSfu:
					return "connectsfu";
				case CdtConferenceAction.DisconnectSfu:
					return "disconnectsfu";
				case CdtConferenceAction.ConnectMeeting:
					return "connectmeeting";
				case CdtConferenceAction.DisconnectMeeting:
					return "disconnectmeeting";
				case CdtConferenceAction.DisconnectFarend:
					return "disconnectfarend";
				default:
					return null;
			}
		}

		/// <summary>
		/// Nested inside the service, so callers write
		/// CdtInstantMessageService.CdtConferenceAction. The strings from GetActionString, not
		/// these numbers, are what the messages carry.
		/// </summary>
		public enum CdtConferenceAction
		{
			Start = 0,
			Leave = 1,
			Disconnect = 2,
			Stop = 3,
			Mute = 4,
			UnMute = 5,
			ConnectSfu = 6,
			DisconnectSfu = 7,
			ConnectMeeting = 8,
			DisconnectMeeting = 9,
			DisconnectFarend = 10,
		}
	}
}
