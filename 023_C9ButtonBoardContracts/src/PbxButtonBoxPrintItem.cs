/*
 * Holds a read-only snapshot of what one PBX button shows: label, call state, extension, privacy
 * and conference flags, target device, board index and call model. The constructor works out the
 * short instance-id text once. For speed dials it uses the call's SIP instances, and otherwise the
 * numeric instance id. ToPbxButtonBoxPacket applies the PBX colour scheme to a packet built
 * elsewhere.
 */
using System.Collections.Generic;
using System.Linq;

namespace C9ButtonBoard.Contracts
{
    using MineTra.Contracts;
    using DalbeDex.Common.Models;
    using DrameNix.Common.Pbx.Models;
    using Contracts;
    using System.Diagnostics.CodeAnalysis;

    public class PbxButtonBoxPrintItem
    {
        public string Label { get; }

        public CallUiStates State { get; }

        public AudioDeviceTarget DeviceTarget { get; }

        public int BoardIndex { get; }

        public string MatchedSpeedDialId { get; }

        public int InstanceId { get; }

        public string ButtonBoardInstanceIdText { get; }

        public bool IsPrivacyOn { get; }

        public bool SetPrivacy { get; }

        public bool Is3WayConference { get; }

        public bool IsHoldRecall { get; }

        public string Extension { get; }

        public IPbxCallItem CallModel { get; }

        public PbxButtonBoxPrintItem(
            string label,
            int instanceId,
            string extension, 
            bool isPrivacyOn,
            bool setPrivacy, 
            bool is3WayConference, 
            bool isHoldRecall, 
            CallUiStates state, 
            AudioDeviceTarget deviceTarget,
            int boardIndex,
            string matchedSpeedDialId,
            bool isSpeedDial, 
            IPbxCallItem callModel)
        {
            Label = label;
            State = state;
            InstanceId = instanceId;
            // For speed dials callModel may be null; the instance-id text is then empty.
            ButtonBoardInstanceIdText = isSpeedDial 
                ? GetSpeedDialButtonBoardInstanceIdText(callModel?.ExtendedSipInstances)
                : GetExtensionButtonBoardInstanceIdText(instanceId);
            DeviceTarget = deviceTarget;
            BoardIndex = boardIndex;
            Extension = extension;
            IsPrivacyOn = isPrivacyOn;
            Is3WayConference = is3WayConference;
            IsHoldRecall = isHoldRecall;
            MatchedSpeedDialId = matchedSpeedDialId;
            SetPrivacy = setPrivacy;
            CallModel = callModel;
        }

        /// <summary>
        /// Sets only the six colour fields: green background, black border and white text, both on
        /// and off. The index and text already in btncfg are kept as given.
        /// </summary>
        public clo_packet_button_box_t ToPbxButtonBoxPacket(clo_packet_button_box_t btncfg)
        {
            // Default color for Pbx button
            btncfg.bkg_rgb_off = Colors.color_green;
            btncfg.bkg_rgb_on = Colors.color_green;

            btncfg.border_rgb_off = Colors.color_black;
            btncfg.border_rgb_on = Colors.color_black;

            btncfg.text_rgb_off = Colors.color_white;
            btncfg.text_rgb_on = Colors.color_white;

            return btncfg;
        }

        private string GetExtensionButtonBoardInstanceIdText(int instanceId)
        {
            // Any negative instance id gives empty text, while 0 and above print as digits.
            return instanceId <= -1 ? string.Empty : instanceId.ToString();
        }

        [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
        [SuppressMessage("ReSharper", "RedundantNameQualifier")]
        private string GetSpeedDialButtonBoardInstanceIdText(IEnumerable<ExtendedSipInstance> instances)
        {
            // Keeps only instances whose id parses as a non-negative integer. Null instances leave
            // this null, and the result is then empty.
            var listOfExtensions = instances
                ?.Where(i => int.TryParse(i.CallInstanceId, out var instanceIdInt) && instanceIdInt > -1)
                .ToArray();
            
            var instanceIdLine = string.Join(" ", listOfExtensions?.Select(i => i.CallInstanceId) ?? Enumerable.Empty<string>());

            var firstInstanceId = listOfExtensions?.FirstOrDefault()?.CallInstanceId;

            // Ids "12" and "34" join to "12 34", which is over four chars with a two-char first
            // id, so "12..." is shown. For "123" and "4" neither this check nor the next holds,
            // and the result is empty.
            if (instanceIdLine.Length > 4 && firstInstanceId?.Length < 3)
            {
                return firstInstanceId + "...";
            }
            // Up to four chars fit unchanged, e.g. "7 8".
            if (instanceIdLine.Length <= 4)
            {
                return instanceIdLine;
            }
            if (listOfExtensions?.Length == 1 && firstInstanceId?.Length < 4)
            {
                return firstInstanceId;
            }
            return string.Empty;
        }
    }
}
