/*
 * Get-only snapshot of one PBX call as shown on a board button. The constructor copies the label,
 * state, device, privacy and conference flags, board index and call model, and works out the short
 * instance-id text once. Speed-dial items take that text from the call model's extended SIP
 * instances; other items take it from the single instance id. ToPbxButtonBoxPacket then paints a
 * packet in fixed colours.
 */
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9ButtonBoard.Contracts.USB;
using MineTra.Contracts;
using System.Collections.Generic;
using System.Linq;

namespace C9ButtonBoard.Contracts.Services.Pbx
{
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

        public PbxButtonBoxPrintItem(string label, int instanceId, string extension, bool isPrivacyOn, 
            bool setPrivacy, bool is3WayConference, bool isHoldRecall, CallUiStates state, AudioDeviceTarget deviceTarget,
            int boardIndex, string matchedSpeedDialId, bool isSpeedDial, IPbxCallItem callModel)
        {
            Label = label;
            State = state;
            InstanceId = instanceId;
            //For extensions only, we'll show the instanceId number if the instanceId is greater than -1
            ButtonBoardInstanceIdText = isSpeedDial ? GetSpeedDialButtonBoardInstanceIdText(callModel?.ExtendedSipInstances)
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

        public clo_packet_button_box_t ToPbxButtonBoxPacket(clo_packet_button_box_t btncfg)
        {
            // Sets only the colour fields, with the same values for the on and off states, so the
            // button looks the same either way; other fields of btncfg are not touched.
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
            // Negative ids give no text; 0 becomes "0" and 12 becomes "12".
            if (instanceId <= -1)
            {
                return string.Empty;
            }
            return instanceId.ToString();
        }

        private string GetSpeedDialButtonBoardInstanceIdText(IEnumerable<IExtendedSipInstance> instances)
        {
            // Keeps only instances whose CallInstanceId parses as an integer of 0 or more; a null
            // list stays null.
            var instancesArray = instances?.Where(i =>
                int.TryParse(i.CallInstanceId, out int result) && result > -1).ToArray();
            // Joins the kept ids with spaces; a null list joins to an empty string, so the Length
            // checks below never see null.
            var instanceIdString =
                string.Join(" ", instancesArray?.Select(i => i.CallInstanceId) ?? Enumerable.Empty<string>());
            // The first kept id, or null if there is none; a null length makes the lifted
            // comparisons below false.
            var singleInstanceIdString = instancesArray?.FirstOrDefault()?.CallInstanceId;

            // Too long to show in full, but the first id is short: ids 1, 2 and 3 join to "1 2 3",
            // five characters, so the result is "1...".
            if (instanceIdString.Length > 4 && singleInstanceIdString?.Length < 3)
            {
                return $"{singleInstanceIdString}...";
            }
            
            // Fits in four characters and is shown as is: ids 1 and 2 give "1 2", and no ids give
            // an empty string.
            if (instanceIdString.Length <= 4)
            {
                return instanceIdString;
            }

            if (instancesArray?.Length == 1 && singleInstanceIdString?.Length < 4)
            {
                return singleInstanceIdString;
            }

            // Anything else shows nothing, for example ids 123 and 45, which join to six
            // characters while the first id has three.
            return string.Empty;

        }

    }
}
