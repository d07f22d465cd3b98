/*
 * Builds JSON instant messages for line-appearance locks, conferences, transfers, tones and
 * recording, and sends each through the gateway's SendMessageToPeer with a target name, a pid
 * (sometimes empty) and a socket id. Single-message methods log the request, then return the
 * gateway's result, or -1 when it returns null. The SFU and meeting paths loop over
 * request.SfuSocketIds instead: they mute each channel and set its volume to zero, skip entries
 * that already carry a Message (except DisconnectSfu), and return 0 without reporting each send's
 * result. Conference actions become lowercase wire strings through GetActionString.
 */
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.CloudDialTone.Services.Json;
using C9Logging.Contracts;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Gateway.InstantMessage;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Models;
using Newtonsoft.Json;
using System.Net.Http;

namespace C9CallTypes.CloudDialTone.Services;
public class CdtInstantMessageService : ICdtInstantMessageService
{
    private readonly ILogService _logService;
    private readonly IGatewayService _gatewayService;

    public CdtInstantMessageService(
        ILogService logService
        , IGatewayService gatewayService)
    {
        _logService = logService;
        _gatewayService = gatewayService;
    }

    /// <summary>
    /// Asks the appearance's socket to lock the line for lockRequestTimeSec seconds, 5 by default.
    /// A null preferred name is sent as an empty string. When redialFrom is set, Reason becomes
    /// "Redial" and its button label goes in Note; otherwise Reason is empty and Note is null. The
    /// peer pid is left empty, and a null gateway result becomes -1.
    /// </summary>
    public int RequestLockLA(CdtExtensionAppearanceRequest request, ICallHistoryEntry redialFrom, string preferredAppearanceVcName = "", int lockRequestTimeSec = 5)
    {
        var json = new LockAppearance
        {
            Im = "lockAppearance",
            VcName = preferredAppearanceVcName ?? string.Empty,
            LockRequestTimeSec = lockRequestTimeSec,
            Ref = request.C9RefNum,

            Reason = redialFrom != null ? Redial : string.Empty,
            Note = redialFrom?.ButtonLabel,
        }.ToJson();
        _logService.Info($"Sending IM for Line Appearace Request id:{request.C9RefNum} ref:{request.RequestId} socket:{request.Extension?.SocketId}");

        return _gatewayService.SendMessageToPeer(request.VcName, string.Empty, request.Extension.SocketId, json) ?? -1;
    }

    public int RequestConference(CdtCompleteConferenceTransferRequest request)
    {
        // Any SfuMode other than None takes this SFU path and returns 0 here, so it never reaches
        // the two-leg message below.
        if (request.SfuMode != SfuMode.None)
        {
            foreach (var dictItem in request.SfuSocketIds)
            {
                // Each SFU channel is muted and its volume set to 0 before anything is sent for
                // it, and this happens even for entries that are then skipped.
                _gatewayService.MuteChannel(dictItem.Key, true);
                _gatewayService.DirectSetChannelVolume(dictItem.Key, 0);

                // An entry whose Message is already set gets no new CompleteConference. Each entry
                // with a null Message is messaged at its own key, ConfPid and ConfSocketId.
                if (dictItem.Value.Message == null)
                {
                    var complete = new CompleteConference
                    {
                        Ref = request.RequestId,
                        CdtConferenceAction = GetActionStringByEnum(request.ConferenceAction),
                        Supervisor = dictItem.Value.MePid,
                        Base = request.LegOneModel.C9RefNum,
                        Target = dictItem.Key,
                        ConfId = request.ConferenceId,
                        SfuSocketId = dictItem.Value.SfuSocketId
                    };
                    _gatewayService.SendMessageToPeer(dictItem.Key, dictItem.Value.ConfPid, dictItem.Value.ConfSocketId, complete.ToJson());
                }
            }

            return 0;
        }

        // Without SFU, a single message joins leg two into leg one. Base and Target are the two
        // legs' C9RefNum values, Supervisor is leg one's own pid, and the message goes to leg
        // one's conference session.
        var json = new CompleteConference
        {
            Ref = request.RequestId,
            CdtConferenceAction = GetActionStringByEnum(request.ConferenceAction),
            Supervisor = request.LegOneModel.Me.Pid,
            Base = request.LegOneModel.C9RefNum,
            Target = request.LegTwoModel.C9RefNum
        }.ToJson();
        _logService.Info($"Sending IM for Conference Request leg1:{request.LegOneModel.C9RefNum} leg2:{request.LegTwoModel?.C9RefNum} ref:{request.RequestId} sup:{request.LegOneModel.Me.Pid} socket:{request.LegOneModel.ConferenceSession.SocketId}");

        return (_gatewayService.SendMessageToPeer(request.LegOneModel.C9RefNum, request.LegOneModel.ConferenceSession.Pid, request.LegOneModel.ConferenceSession.SocketId, json) ?? -1);
    }

    public int RequestUnsupervisedConference(CdtCompleteConferenceTransferRequest request)
    {
        // Runs for every entry whatever the SfuMode, with the same mute-then-zero-volume step and
        // null-Message filter as the SFU branch of RequestConference.
        foreach (var dictItem in request.SfuSocketIds)
        {
            _gatewayService.MuteChannel(dictItem.Key, true);
            _gatewayService.DirectSetChannelVolume(dictItem.Key, 0);

            if (dictItem.Value.Message == null)
            {
                var complete = new CompleteUnsupervisedConference
                {
                    Ref = request.RequestId,
                    CdtConferenceAction = GetActionStringByEnum(request.ConferenceAction),
                    Target = dictItem.Key,
                    MeetingId = request.ConferenceId,
                    SfuSocketId = dictItem.Value.SfuSocketId,
                    SrcSocketId = request.LegOneModel.Me.SocketId
                };
                // When the entry is connected as the far end, the pid is sent empty; otherwise the
                // entry's ConfPid is used.
                _gatewayService.SendMessageToPeer(dictItem.Key, dictItem.Value.ConnectedAsFarend ? string.Empty : dictItem.Value.ConfPid, dictItem.Value.ConfSocketId, complete.ToJson());
            }
        }

        return 0;
    }

    /// <summary>
    /// Splits leg2 off its conference by sending a disconnect action. Ref and Target are both
    /// leg2's own C9RefNum, and Base comes from its leg-one reference, so it is null when leg2 has
    /// none.
    /// </summary>
    public int RequestSplitConferenceLeg(ICdtExtensionAppearanceModel leg2)
    {
        var json = new ConferenceSplit
        {
            Ref = leg2.C9RefNum,
            CdtConferenceAction = GetActionStringByEnum(CdtConferenceAction.Disconnect),
            Base = leg2.ConferenceLegOne?.C9RefNum,
            Target = leg2.C9RefNum
        }.ToJson();
        _logService.Info($"Sending IM for Conference Change Request id:{leg2.C9RefNum} ref:{leg2.C9RefNum} socket:{leg2.ConferenceSession.SocketId} action: split");

        return _gatewayService.SendMessageToPeer(leg2.C9RefNum, leg2.ConferenceSession.Pid, leg2.ConferenceSession.SocketId, json) ?? -1;
    }

    public int RequestSplitUnsupervisedConferenceLeg(ICdtExtensionAppearanceModel appearance)
    {
        // Uses the last known conference id as the meeting to leave and this client's gateway
        // SocketId as the source socket.
        var json = new CompleteUnsupervisedConference
        {
            Ref = appearance.C9RefNum,
            CdtConferenceAction = GetActionStringByEnum(CdtConferenceAction.DisconnectMeeting),
            MeetingId = appearance.LastKnownConferenceId,
            Target = appearance.C9RefNum,
            SrcSocketId = _gatewayService.SocketId,
        }.ToJson();

        _logService.Info($"Sending IM for Conference Change Request ref:{appearance.C9RefNum} socket:{appearance.ConferenceSession.SocketId} meetingId: {appearance.LastKnownConferenceId} action: disconnectmeeting");

        return _gatewayService.SendMessageToPeer(appearance.C9RefNum, appearance.ConferenceSession.Pid, appearance.ConferenceSession.SocketId, json) ?? -1;
    }

    public int DisconnectSfu(CdtConferenceSplitRequest request)
    {
        // Sends to every SFU entry with no mute step and no Message check, and returns 0 whatever
        // the gateway reports.
        foreach (var dictItem in request.SfuSocketIds)
        {
            var complete = new CompleteConference
            {
                Ref = request.RequestId,
                CdtConferenceAction = GetActionStringByEnum(request.ConferenceAction),
                Supervisor = dictItem.Value.MePid,
                Base = request.LegOneModel.C9RefNum,
                Target = dictItem.Key,
                ConfId = request.ConferenceId,
                SfuSocketId = dictItem.Value.SfuSocketId
            };
            _gatewayService.SendMessageToPeer(dictItem.Key, dictItem.Value.ConfPid, dictItem.Value.ConfSocketId, complete.ToJson());
        }
        return 0;
    }

    /// <summary>
    /// An attended transfer targets leg two's C9RefNum and a blind one targets leg two's
    /// FarendNumber. The message goes through leg one's gateway session, not its conference
    /// session, with an empty pid.
    /// </summary>
    public int RequestTransfer(CdtCompleteConferenceTransferRequest request, bool attended)
    {
        var json = new CompleteTransfer
        {
            Ref = request.RequestId,
            VcName = request.LegOneModel.C9RefNum,
            Type = attended ? "attendedTransfer" : "blindTransfer",
            Target = attended ? request.LegTwoModel.C9RefNum : request.LegTwoModel.FarendNumber
        }.ToJson();
        _logService.Info($"Sending IM for Transfer Request leg1:{request.LegOneModel?.C9RefNum} leg2:{request.LegTwoModel?.C9RefNum} ref:{request.RequestId} socket:{request.LegOneModel?.GatewaySession.SocketId}");

        return (_gatewayService.SendMessageToPeer(request.LegOneModel.C9RefNum, string.Empty, request.LegOneModel.GatewaySession.SocketId, json) ?? -1);
    }

    /// <summary>
    /// The pid inside the message comes from the changed leg's gateway session, while the delivery
    /// pid and socket come from its conference session.
    /// </summary>
    public int RequestConferenceChange(CdtConferenceChangeRequest request)
    {
        var json = new ConferenceChange
        {
            Ref = request.RequestId,
            CdtConferenceAction = GetActionStringByEnum(request.ConferenceAction),
            Pid = request.LegToChangeModel.GatewaySession.Pid,
            Target = request.LegToChangeModel.C9RefNum
        }.ToJson();
        _logService.Info($"Sending IM for Conference Change Request id:{request.LegToChangeModel?.C9RefNum} ref:{request.RequestId} socket:{request.LegToChangeModel?.ConferenceSession.SocketId}");

        return _gatewayService.SendMessageToPeer(request.LegToChangeModel.C9RefNum, request.LegToChangeModel.ConferenceSession.Pid, request.LegToChangeModel.ConferenceSession.SocketId, json) ?? -1;
    }

    /// <summary>
    /// FileName and Volume are passed through as given; the pid and target come from leg one.
    /// </summary>
    public int RequestPlayTone(CdtConferencePlayToneRequest request)
    {
        var json = new ConferencePlayTone()
        {
            Ref = request.RequestId,
            Pid = request.LegOneModel.Me.Pid,
            Target = request.LegOneModel.C9RefNum,
            FileName = request.FileName,
            Volume = request.Volume,
        }.ToJson();
        _logService.Info($"Sending IM for Conference Play Tone Request id:{request.LegOneModel?.C9RefNum} ref:{request.RequestId} socket:{request.LegOneModel?.ConferenceSession.SocketId}");

        return _gatewayService.SendMessageToPeer(request.LegOneModel.C9RefNum, request.LegOneModel.ConferenceSession.Pid, request.LegOneModel.ConferenceSession.SocketId, json) ?? -1;
    }

    /// <summary>
    /// MeetingId is read from leg one's own participant data, and the Recording value is passed
    /// through unchanged.
    /// </summary>
    public int RequestUpdateRecording (CdtConferenceUpdateRecordingRequest request)
    {
        var json = new ConferenceUpdateRecording
        {
            Ref = request.RequestId,
            Pid = request.LegOneModel.Me.Pid,
            Target = request.LegOneModel.C9RefNum,
            MeetingId = request.LegOneModel.Me.MeetingId,
            Recording = request.Recording,
        }.ToJson();
        _logService.Info($"Sending IM for Conference Update Recording Request id:{request.LegOneModel?.C9RefNum} ref:{request.RequestId} socket:{request.LegOneModel?.ConferenceSession.SocketId}");

        return _gatewayService.SendMessageToPeer(request.LegOneModel.C9RefNum, request.LegOneModel.ConferenceSession.Pid, request.LegOneModel.ConferenceSession.SocketId, json) ?? -1;
    }

    /// <summary>
    /// Instance wrapper over the static GetActionString, so callers that hold the interface can map
    /// actions too.
    /// </summary>
    public string GetActionStringByEnum(CdtConferenceAction e)
    {
        return GetActionString(e);
    }

    /// <summary>
    /// Maps each action to its lowercase wire name; for example, UnMute gives "unmute" and
    /// ConnectSfu gives "connectsfu". Any value outside the listed members yields null.
    /// </summary>
    public static string GetActionString(CdtConferenceAction e)
    {
        return e switch
        {
            CdtConferenceAction.Start => "start",
            CdtConferenceAction.Leave => "leave",
            CdtConferenceAction.Stop => "stop",
            CdtConferenceAction.Disconnect => "disconnect",
            CdtConferenceAction.Mute => "mute",
            CdtConferenceAction.UnMute => "unmute",
            CdtConferenceAction.ConnectSfu => "connectsfu",
            CdtConferenceAction.DisconnectSfu => "disconnectsfu",
            CdtConferenceAction.ConnectMeeting => "connectmeeting",
            CdtConferenceAction.DisconnectMeeting => "disconnectmeeting",
            CdtConferenceAction.DisconnectFarend => "disconnectfarend",
            _ => null,
        };
    }

    /// <summary>
    /// Reason text that RequestLockLA sends when the lock request comes from a redial.
    /// </summary>
    public const string Redial = "Redial";

    /// <summary>
    /// Each member needs a case in GetActionString; a member added here without one maps to null.
    /// </summary>
    public enum CdtConferenceAction
    {
        Start,
        Leave,
        Disconnect,
        Stop,
        Mute,
        UnMute,
        ConnectSfu,
        DisconnectSfu,
        ConnectMeeting,
        DisconnectMeeting,
        DisconnectFarend,
    }
}
