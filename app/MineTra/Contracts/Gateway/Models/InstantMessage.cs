/*
 * Models one instant message exchanged over the gateway, and names the fixed Im, status and app
 * type strings it can carry. The extension methods classify a received message by reading its Im,
 * CdtConferenceAction or Target field. Im checks ignore case, while conference action checks need
 * an exact match.
 */
using System;
using Newtonsoft.Json;

namespace MineTra.Contracts.Gateway.Models
{
    public class InstantMessage
    {
        /// <summary>
        /// These constants are compared with the Im field, and with the status and transfer fields,
        /// in the checks below.
        /// </summary>
        public const string LockAppearanceRequestIm = "lockAppearance";
        public const string LockAppearanceConfirmationIm = "lockMessage";
        public const string CompleteTransferAttended = "attendedTransfer";
        public const string CompleteTransferUnAttended = "blindTransfer";
        public const string StatusFailed = "failed";
        public const string StatusSuccess = "success";
        public const string SipDynamicIntercomAppType = "cloudDicm";

        public const string RequestMuteIm = "autoMute";
        public const string RequestDropIm = "autoDrop";

        public string FontColor { get; set; }
        public int FontSize { get; set; }
        public string FontType { get; set; }
        public string FromSocketId { get; set; }
        public string FromUname { get; set; }
        public int Id { get; set; }
        public string Im { get; set; }
        public string Msg { get; set; }
        public string P2PVcname { get; set; }
        /// <summary>
        /// VcName travels under the JSON key "vc_name", and the properties below use the lower-case
        /// or snake_case keys named in their attributes.
        /// </summary>
        [JsonProperty("vc_name")]
        public string VcName { get; set; }
        public string Ref { get; set; }
        public InstantMessageStatus Status { get; set; }
        public string StatusMsg { get; set; }
        [JsonProperty("cdt_conference_action")]
        public string CdtConferenceAction { get; set; }
        [JsonProperty("supervisor")]
        public string Supervisor { get; set; }
        [JsonProperty("base")]
        public string Base { get; set; }
        [JsonProperty("target")]
        public string Target { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("result")]
        public string Result { get; set; }
        [JsonProperty("reason")]
        public string Reason { get; set; }
        [JsonProperty("appType")]
        public string AppType { get; set; }
        [JsonProperty("note")]
        public string Note { get; set; }
    }

    public static class ImExtensions
    {
        /// <summary>
        /// Compares Im with the lock confirmation value, ignoring case, so "LockMessage" matches;
        /// msg itself must not be null.
        /// </summary>
        public static bool IsAppearanceConfirmation(this InstantMessage msg) =>
            string.Equals(msg.Im, InstantMessage.LockAppearanceConfirmationIm, StringComparison.InvariantCultureIgnoreCase);

        /// <summary>
        /// The conference checks use msg?., so a null message gives false, and they match the
        /// action string exactly, so "Start" is not "start".
        /// </summary>
        public static bool IsConferenceConfirmation(this InstantMessage msg) =>
            msg?.CdtConferenceAction == "start";

        public static bool IsConferenceSfuConfirmation(this InstantMessage msg) =>
            msg?.CdtConferenceAction == "connectsfu";

        public static bool IsUnsupervisedConferenceConfirmation(this InstantMessage msg) =>
            msg?.CdtConferenceAction == "connectmeeting";

        /// <summary>
        /// A split is reported for both the plain and the SFU disconnect actions.
        /// </summary>
        public static bool IsSplitLegTwo(this InstantMessage msg) =>
            msg?.CdtConferenceAction == "disconnect" ||
            msg?.CdtConferenceAction == "disconnectsfu";

        /// <summary>
        /// Any non-empty Target counts as a transfer confirmation, whatever the other fields hold;
        /// msg must not be null.
        /// </summary>
        public static bool IsTransferConfirmation(this InstantMessage msg) =>
           !string.IsNullOrEmpty(msg.Target);

        /// <summary>
        /// The mute and drop checks compare Im the same way as the appearance check, ignoring case.
        /// </summary>
        public static bool IsMuteRequest(this InstantMessage msg) =>
           string.Equals(msg.Im, InstantMessage.RequestMuteIm, StringComparison.InvariantCultureIgnoreCase);

        public static bool IsAutoDropRequest(this InstantMessage msg) =>
            string.Equals(msg.Im, InstantMessage.RequestDropIm, StringComparison.InvariantCultureIgnoreCase);
    }
}
