/*
 * Represents a gateway (far-end) conference leg. It is parsed from a pipe-separated record of
 * gateway peer id, reference number, caller id, socket id, conference socket id, mute flag and an
 * optional privacy flag. The display name comes from a contact lookup by caller id. Mute sends a
 * ConferenceChange to the conference socket, while Drop sends a disconnect request to the leg's
 * own socket.
 */
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Gateway.CdtJson;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using C9Logging.Contracts;

namespace QuabeVia.Components.Cdt
{
   public class UnsupervisedOnCallFarendUser : UnsupervisedOnCallUserBase
   {
      public string GatewayPeerId { get; }

      public string CallerId { get; }

      public string ConferenceSocketId { get; }

      public string C9RefNum { get; }

      protected override string SoData { get; }

      public UnsupervisedOnCallFarendUser(ILogService logService, string[] result, IGatewayService gwService,
         ICdtManager cdtManager, string meetingId) : base(logService, gwService, meetingId)
      {
         GatewayPeerId = result[0];
         C9RefNum = result[1];
         CallerId = result[2];
         SocketId = result[3];
         ConferenceSocketId = result[4];
         IsUserMuted = result[5] == "1";
         // A seventh field equal to PrivacyOn in any letter case turns privacy on. SoData below
         // leaves that field out, so privacy does not affect equality.
         IsUserPrivacy = result.Length >= 7 && string.Equals(result[6], PrivacyOn, System.StringComparison.InvariantCultureIgnoreCase);
         SoData = $"{result[0]}|{result[1]}|{result[2]}|{result[3]}|{result[4]}|{result[5]}";

         DisplayName = cdtManager.GetContactNameByNumber(CallerId, CallerId, string.Empty);
         // The number is shown only when the looked-up name differs from it. If the lookup returns
         // the caller id itself, for example 5551234 for 5551234, the number stays hidden. An
         // empty caller id is never shown.
         DisplayCidNumber = !string.Equals(DisplayName, CallerId, System.StringComparison.InvariantCultureIgnoreCase) && !string.IsNullOrEmpty(CallerId);
      }

      public static string ReverseEngineerSoData(Session gwSession, Session confSession, string c9RefNum)
      {
         // Rebuilds the six-field record in constructor order from the gateway and conference
         // sessions, with the mute flag as 1 or 0.
         return $"{gwSession.Pid}|{c9RefNum}|{gwSession.CId}|{gwSession.SocketId}|{confSession.SocketId}" + "|" + (gwSession.IsMuteOn() ? "1" : "0");
      }

      public static bool IsValid(string[] result)
      {
         // The first field must contain the gateway marker in any letter case. This is what Create
         // uses to tell far-end records from user records.
         if (result == null || result.Length < 6 || string.IsNullOrEmpty(result[0]) || !result[0].ToLowerInvariant().Contains(Farend))
         {
            return false;
         }

         return !string.IsNullOrEmpty(result[1])
                && !string.IsNullOrEmpty(result[2])
                && !string.IsNullOrEmpty(result[3])
                && !string.IsNullOrEmpty(result[4])
                && !string.IsNullOrEmpty(result[5]);
      }

      public override void Mute(InvokeSource invokeSource)
      {
         _logService.Kpi($"CDT Participant {(IsUserMuted ? "Muted" : "Un-muted")} via {invokeSource}");

         // Toggles the same way as the user class: a muted leg gets UnMute and an unmuted one gets
         // Mute, without updating IsUserMuted.
         var cdtAction = IsUserMuted ? CdtInstantMessageService.CdtConferenceAction.UnMute : CdtInstantMessageService.CdtConferenceAction.Mute;
         var im = new ConferenceChange
         {
            CdtConferenceAction = CdtInstantMessageService.GetActionString(cdtAction),
            Pid = this.GatewayPeerId,
            Target = this.C9RefNum
         };

         _logService.Info("Requesting mute " + DisplayName + " - " + im.CdtConferenceAction);

         var json = im.ToJson();
         _logService.Info("Sending IM for Conference Change Request id:" + C9RefNum +
                          " gw pid:" + GatewayPeerId + " socket:" + ConferenceSocketId);
         // The change goes to the conference socket rather than the leg's own socket, and it names
         // the leg by peer id and reference number.
         GatewayService.SendMessageToPeer(string.Empty, string.Empty, ConferenceSocketId, json);
      }

      public override void Drop(InvokeSource invokeSource)
      {
         _logService.Kpi($"CDT Participant Removed via {invokeSource}");

         var im = new ConferenceDisconnectFarend
         {
            Im = CdtInstantMessageService.GetActionString(CdtInstantMessageService.CdtConferenceAction.DisconnectFarend),
            VcName = C9RefNum
         };

         var json = im.ToJson();
         _logService.Info("Sending IM for Conference Change Request socket:" + SocketId +
                          " meetingId: " + MeetingId +
                          " action: disconnectfarend");
         GatewayService.SendMessageToPeer(string.Empty, string.Empty, SocketId, json);
      }
   }
}
