/*
 * Represents a conference participant that is a regular user rather than a gateway leg. It is
 * parsed from a pipe-separated record of first name, last name, socket id, uid, mute flag and an
 * optional privacy flag. The parsed fields drive the display name and self-detection. Mute and
 * Drop send camel-cased JSON instant messages through the gateway service to the participant's own
 * socket, with the meeting id as the sender.
 */
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Prism.Commands;
using System;
using C9Logging.Contracts;

namespace QuabeVia.Components.Cdt
{
   public class UnsupervisedOnCallC9User : UnsupervisedOnCallUserBase
   {
      public string FirstName { get; }

      public string LastName { get; }

      public string Uid { get; }

      protected override string SoData { get; }

      public UnsupervisedOnCallC9User(ILogService logService, string[] result, IGatewayService gwService,
         Session meSession, string meetingId)
         : base(logService, gwService, meetingId)
      {
         FirstName = result[0];
         LastName = result[1];
         SocketId = result[2];
         Uid = result[3];
         IsUserMuted = result[4] == "1";
         // Privacy is optional. A sixth field equal to PrivacyOn in any letter case turns it on,
         // and anything else, or no sixth field, leaves it off.
         IsUserPrivacy = result.Length >= 6 && string.Equals(result[5], PrivacyOn, StringComparison.InvariantCultureIgnoreCase);
         // Only the first five fields form SoData, so two records that differ only in privacy
         // compare equal.
         SoData = $"{result[0]}|{result[1]}|{result[2]}|{result[3]}|{result[4]}";
         // The session uid is compared as text, so the field must match its decimal form exactly.
         if (Uid == meSession.Uid.ToString())
         {
            IsSelf = true;
         }

         DisplayName = FirstName + " " + LastName;
         DisplayCidNumber = false;
      }

      public static string ReverseEngineerSoData(Session usersession)
      {
         // Builds a record in the constructor's field order and appends Pri as a sixth field. For
         // example, a muted session with first name Ann, uname Lee, socket s1, uid 42 and Pri pon
         // gives Ann|Lee|s1|42|1|pon.
         return $"{usersession.FirstName}|{usersession.Uname}|{usersession.SocketId}|{usersession.Uid}|{(usersession.IsMuteOn() ? "1" : "0")}|{usersession.Pri}";
      }

      public Session ToSession()
      {
         var session = new Session { FirstName = FirstName, Uname = LastName };
         // A non-numeric uid leaves the session Uid at its default.
         if (int.TryParse(Uid, out var uid))
         {
            session.Uid = uid;
         }

         return session;
      }

      public static bool IsValid(string[] result)
      {
         if (result == null || result.Length < 5)
         {
            return false;
         }

         var nametxt = result[0];
         if (!string.IsNullOrEmpty(nametxt))
         {
            // A first field containing the gateway marker, in any letter case, is rejected here so
            // the record is parsed only as a far-end user. The first field itself may be empty.
            if (nametxt.ToLowerInvariant().Contains(Farend))
            {
               return false;
            }
         }

         return !string.IsNullOrEmpty(result[1])
                && !string.IsNullOrEmpty(result[2])
                && !string.IsNullOrEmpty(result[3])
                && !string.IsNullOrEmpty(result[4]);
      }

      public override void Mute(InvokeSource invokeSource)
      {
         _logService.Kpi($"CDT Participant {(IsUserMuted ? "Un-muted" : "Muted")} via {invokeSource}");

         // Mute toggles: a muted user is sent UnMute and an unmuted one is sent Mute. IsUserMuted
         // is not changed locally.
         var cdtAction = IsUserMuted ? CdtInstantMessageService.CdtConferenceAction.UnMute : CdtInstantMessageService.CdtConferenceAction.Mute;
         var im = new InstantMessage()
         {
            Im = "autoMute",
            Ref = CdtConferenceRequestBase.GenerateRequestId(),
            Msg = CdtInstantMessageService.GetActionString(cdtAction),
            FromSocketId = MeetingId
         };
         var req = new JsonSerializerSettings();
         req.ContractResolver = new DefaultContractResolver
         {
            NamingStrategy = new CamelCaseNamingStrategy()
         };
         req.Formatting = Formatting.None; //Necessary for mediaserver indexOf operaitons
         var json = JsonConvert.SerializeObject(im, req);

         _logService.Info("Sending IM for Conference Change Request meetingId:" + MeetingId + " ref:" + im.Ref + " socket:" + SocketId);
         GatewayService.SendMessageToPeer(string.Empty, string.Empty, SocketId, json);
      }

      public override void Drop(InvokeSource invokeSource)
      {
         _logService.Kpi($"CDT Participant Removed via {invokeSource}");

         // Drop sends autoDrop with a new request id and no action text, serialized the same way
         // as Mute and sent to the same socket.
         var im = new InstantMessage
         {
            Im = "autoDrop",
            Ref = CdtConferenceRequestBase.GenerateRequestId(),
            FromSocketId = MeetingId,
         };
         var req = new JsonSerializerSettings();
         req.ContractResolver = new DefaultContractResolver
         {
            NamingStrategy = new CamelCaseNamingStrategy()
         };
         req.Formatting = Formatting.None; //Necessary for mediaserver indexOf operaitons
         var json = JsonConvert.SerializeObject(im, req);

         _logService.Info("Sending IM for Conference Change Request ref:" + im.Ref
            + " socket:" + SocketId + " meetingId: " + MeetingId + " action: " + im.Im);
         GatewayService.SendMessageToPeer(string.Empty, string.Empty, SocketId, json);
      }
   }
}
