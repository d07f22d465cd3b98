/*
 * Conference participant reached through a gateway (far end), built from a pipe-delimited record
 * of six to eight fields. The fields are peer id, C9 reference number, caller id, socket id,
 * conference socket id, mute flag, optional privacy and optional caller name. The display name
 * comes from the CDT manager's contact lookup. Mute sends a ConferenceChange to the conference
 * socket, and Drop sends a ConferenceDisconnectFarend to the participant's socket.
 */
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.CloudDialTone.Services.Json;
using MineTra.Contracts;
using DrameNix.Common.Components.Gateway;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common;
using DrameNix.Common.Components.Gateway.InstantMessage;
using DrameNix.Common.DialPadState;
using Newtonsoft.Json;
using System;
using C9Logging.Contracts;

namespace C9CallTypes.CloudDialTone.Services
{
    public class UnsupervisedOnCallFarendUser : UnsupervisedOnCallUserBase
    {
        public string GatewayPeerId { get; }
        public string CallerId { get; }
        public string ConferenceSocketId { get; }
        public string C9RefNum { get; }
        public string CallerName { get; }

        public sealed override string SocketId { get; protected set; }
        public sealed override string DisplayName { get; protected set; }
        protected override string SoData { get; }

        public UnsupervisedOnCallFarendUser(ILogService logService, string[] result, IGatewayService gwService, ICdtManager cdtManager, string meetingId) :
            base(logService, gwService, meetingId)
        {
            // Example: "gateway-7|R1|5551234|s2|c3|0|poff|Bob" gives peer gateway-7, ref R1,
            // caller 5551234, socket s2, conference socket c3, unmuted, privacy off, CallerName
            // Bob.
            GatewayPeerId = result[0];
            C9RefNum = result[1];
            CallerId = result[2];
            SocketId = result[3];
            ConferenceSocketId = result[4];
            IsUserMuted = (result[5] == "1");
            IsUserPrivacy = (result.Length >= 7 && string.Equals(result[6], PrivacyOn, StringComparison.InvariantCultureIgnoreCase));
            // Null when the eighth field is missing or empty.
            CallerName = result.Length >= 8 && !string.IsNullOrEmpty(result[7]) ? result[7] : null;
            // Privacy is left out, but the caller name is included. A null name is written as
            // empty text, leaving a trailing pipe.
            SoData = $"{result[0]}|{result[1]}|{result[2]}|{result[3]}|{result[4]}|{result[5]}|{CallerName}";

            DisplayName = cdtManager.GetContactNameByNumber(CallerId, CallerName, CallerId);
            // True only when the resolved name differs from the caller id, ignoring case, and the
            // caller id is not empty. "Bob" for 5551234 shows the number, while a lookup that
            // returns 5551234 hides it.
            DisplayCidNumber = !string.Equals(DisplayName, CallerId, StringComparison.InvariantCultureIgnoreCase) && !string.IsNullOrEmpty(CallerId);
        }

        /// <summary>
        /// Produces the constructor's field order. The gateway session supplies pid, caller id,
        /// socket, mute, Pri and Cname. The conference session supplies only its socket id.
        /// </summary>
        public static string ReverseEngineerSoData(Session gwSession, Session confSession, string c9RefNum)
        {
            return $"{gwSession.Pid}|{c9RefNum}|{gwSession.CId}|{gwSession.SocketId}|{confSession.SocketId}|{(gwSession.IsMuteOn() ? "1" : "0")}|{gwSession.Pri}|{gwSession.Cname}";
        }

        /// <summary>
        /// Needs at least six fields, a first field that contains "gateway" once lowercased, and
        /// non-empty fields 1 to 5. Privacy and caller name are optional.
        /// </summary>
        public static bool IsValid(string[] result)
        {
            return (result.Length >= 6 && 
                !string.IsNullOrEmpty(result[0]) && result[0].ToLowerInvariant().Contains(Farend) &&
                !string.IsNullOrEmpty(result[1]) && !string.IsNullOrEmpty(result[2]) &&
                !string.IsNullOrEmpty(result[3]) && !string.IsNullOrEmpty(result[4]) &&
                !string.IsNullOrEmpty(result[5]));
        }

        public override void Mute(InvokeSource invokeSource)
        {
            LogService.Kpi($"CDT Participant {(IsUserMuted ? "Muted" : "Un-muted")} via {invokeSource}");
            // Toggles based on the current IsUserMuted, which this method does not change.
            var action = IsUserMuted ? CdtInstantMessageService.CdtConferenceAction.UnMute : CdtInstantMessageService.CdtConferenceAction.Mute;
            var im = new ConferenceChange { CdtConferenceAction = CdtInstantMessageService.GetActionString(action), Pid = GatewayPeerId, Target = C9RefNum };
            LogService.Info($"Requesting mute {DisplayName} - {im.CdtConferenceAction}");
            var json = im.ToJson();
            LogService.Info($"Sending IM for Conference Change Request id:{C9RefNum} gw pid:{GatewayPeerId} socket:{ConferenceSocketId}");
            // Sent to the conference socket, whereas Drop addresses the participant's own
            // SocketId.
            GatewayService.SendMessageToPeer(string.Empty, string.Empty, ConferenceSocketId, json);
        }

        public override void Drop(InvokeSource invokeSource)
        {
            LogService.Kpi($"CDT Participant Removed via {invokeSource}");
            var im = new ConferenceDisconnectFarend
            {
                Im = CdtInstantMessageService.GetActionString(CdtInstantMessageService.CdtConferenceAction.DisconnectFarend),
                VcName = C9RefNum
            };
            var json = im.ToJson();
            LogService.Info($"Sending IM for Conference Change Request socket:{SocketId} meetingId: {MeetingId} action: disconnectfarend");
            GatewayService.SendMessageToPeer(string.Empty, string.Empty, SocketId, json);
        }
    }
}
