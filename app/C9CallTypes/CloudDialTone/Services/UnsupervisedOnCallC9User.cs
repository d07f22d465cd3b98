/*
 * Conference participant who is a C9 user, built from a pipe-delimited record. The fields are
 * first name, last name, socket id, uid, a mute flag and an optional privacy flag. Mute and Drop
 * send a camelCase JSON InstantMessage through the gateway to the participant's own socket. SoData
 * is rebuilt from the first five fields and drives equality in the base class.
 */
using System;
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.CloudDialTone.Services.Json;
using MineTra.Contracts;
using MineTra.Contracts.Gateway;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Gateway.InstantMessage;
using DrameNix.Common.DialPadState;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using C9Logging.Contracts;

namespace C9CallTypes.CloudDialTone.Services
{
    public class UnsupervisedOnCallC9User : UnsupervisedOnCallUserBase
    {
        public string FirstName { get; }
        public string LastName { get; }
        public string Uid { get; }

        public sealed override string SocketId { get; protected set; }
        public sealed override string DisplayName { get; protected set; }
        protected override string SoData { get; }

        public UnsupervisedOnCallC9User(ILogService logService, string[] result, IGatewayService gwService, Session meSession, string meetingId) : base(logService, gwService, meetingId)
        {
            // Example: "Ann|Lee|s1|42|1|PON" gives FirstName Ann, LastName Lee, SocketId s1, Uid
            // 42, muted, and privacy on because the match ignores case.
            FirstName = result[0];
            LastName = result[1];
            SocketId = result[2];
            Uid = result[3];
            IsUserMuted = (result[4] == "1");
            IsUserPrivacy = (result.Length >= 6 && string.Equals(result[5], PrivacyOn, StringComparison.InvariantCultureIgnoreCase));

            // The privacy field is left out, so records that differ only in privacy are equal.
            SoData = $"{result[0]}|{result[1]}|{result[2]}|{result[3]}|{result[4]}";
            // Compared as strings, so "042" does not match a session uid of 42.
            if (Uid == meSession.Uid.ToString()) IsSelf = true;
            DisplayName = $"{FirstName} {LastName}";
            DisplayCidNumber = false;
        }

        /// <summary>
        /// Rebuilds a record in the order the constructor reads it. Uname fills the last-name slot,
        /// mute becomes "1"/"0", and Pri fills the privacy slot.
        /// </summary>
        public static string ReverseEngineerSoData(Session usersession)
        {
            return $"{usersession.FirstName}|{usersession.Uname}|{usersession.SocketId}|{usersession.Uid}|{(usersession.IsMuteOn() ? "1" : "0")}|{usersession.Pri}";
        }

        /// <summary>
        /// Only the names and the uid are carried over. A non-numeric Uid leaves session.Uid at its
        /// default.
        /// </summary>
        public Session ToSession()
        {
            var session = new Session { FirstName = FirstName, Uname = LastName};
            if (int.TryParse(Uid, out var uid)) session.Uid = uid;
            return session;
        }

        /// <summary>
        /// Needs at least five fields, and rejects any record whose first field contains "gateway"
        /// in any case. Field 0 may be empty, but fields 1 to 4 must not be, so "|Lee|s1|42|0"
        /// passes.
        /// </summary>
        public static bool IsValid(string[] result)
        {
            if (result.Length < 5) return false;

            var k = result[0];
            if (!string.IsNullOrEmpty(k) && k.ToLowerInvariant().Contains(Farend)) return false;

            return !string.IsNullOrEmpty(result[1]) && !string.IsNullOrEmpty(result[2]) &&!string.IsNullOrEmpty(result[3]) && !string.IsNullOrEmpty(result[4]);
        }

        public override void Mute(InvokeSource invokeSource)
        {
            LogService.Kpi($"CDT Participant {(IsUserMuted ? "Un-muted" : "Muted")} via {invokeSource}");
            // Toggles: a muted participant gets UnMute, anyone else gets Mute. IsUserMuted itself
            // is not changed here.
            var action = IsUserMuted ? CdtInstantMessageService.CdtConferenceAction.UnMute : CdtInstantMessageService.CdtConferenceAction.Mute;
            // The meeting id goes in FromSocketId, and the action string goes in Msg.
            var im = new InstantMessage
            {
                Im = "autoMute",
                Ref = CdtConferenceRequestBase.GenerateRequestId(),
                Msg = CdtInstantMessageService.GetActionString(action),
                FromSocketId = MeetingId
            };

            // Property names are written camelCase and the output has no indentation.
            var settings = new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver
                {
                    NamingStrategy = new CamelCaseNamingStrategy()
                },
                Formatting = Formatting.None
            };

            var json = JsonConvert.SerializeObject(im, settings);
            LogService.Info($"Sending IM for Conference Change Request meetingId:{MeetingId} ref:{im.Ref} socket:{SocketId}");
            // Addressed to the participant's own socket, with both leading arguments empty.
            GatewayService.SendMessageToPeer(string.Empty, string.Empty, SocketId, json);
        }

        public override void Drop(InvokeSource invokeSource)
        {
            LogService.Kpi($"CDT Participant Removed via {invokeSource}");
            // Unlike Mute, this message carries no Msg, only the "autoDrop" marker, a fresh ref
            // and the meeting id.
            var im = new InstantMessage
            {
                Im = "autoDrop",
                Ref = CdtConferenceRequestBase.GenerateRequestId(),
                FromSocketId = MeetingId
            };

            var settings = new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver
                {
                    NamingStrategy = new CamelCaseNamingStrategy()
                },
               Formatting = Formatting.None
            };

            var json = JsonConvert.SerializeObject(im, settings);
            LogService.Info($"Sending IM for Conference Change Request ref:{im.Ref} socket:{SocketId} meetingId: {MeetingId} action: {im.Im}");
            GatewayService.SendMessageToPeer(string.Empty, string.Empty, SocketId, json);
        }
    }
}
