/*
 * Reads what a Standard button display on the virtual cloud hub shows. The label and content come
 * straight from text elements. The blink rate and the four colors come from the display element's
 * ItemStatus, which holds JSON that is deserialized into a CloudHubSimplifiedUsbPacket on every
 * call. Each color getter then looks up the packet's value among CloudHubSettings.Colors. It
 * returns the string form of the first matching key, or "Error" when no entry matches.
 */
using System.Linq;
using DrameNix.Common.Automation;
using DrameNix.Common.DialPadState.CloudHub;
using C9UIAutomation.Elements;
using Newtonsoft.Json;

namespace C9UIAutomation.PageObjects
{
    public interface IVirtualCloudHubStandardButtonDisplayPage
    {
        string GetButtonLabelText();
        string GetButtonContentText();
        byte GetBlinkRate();
        string GetBackgroundColor();
        string GetTextColor();
        string GetBorderColor();
        string GetBlinkChangeColor();
    }

    public class VirtualCloudHubStandardButtonDisplayPage : VirtualCloudHubButtonPageBase, IVirtualCloudHubButtonDisplayPage, IVirtualCloudHubStandardButtonDisplayPage
    {
        public VirtualCloudHubButtonType ButtonType => VirtualCloudHubButtonType.Standard;

        public VirtualCloudHubStandardButtonDisplayPage(IWindowElement windowElement, IElement uiElement)
            : base(windowElement, uiElement)
        {
        }

        public string GetButtonLabelText()
        {
            return GetButtonLabelTextElement().Text;
        }

        public string GetButtonContentText()
        {
            return GetButtonContentTextElement().Text;
        }

        public byte GetBlinkRate()
        {
            // ItemStatus is reread on each call, so two getters called one after the other can see
            // different packets if the display changes in between. Status text that is not valid
            // JSON makes JsonConvert throw.
            var itemStatus = GetButtonDisplayElement().ItemStatus;
            var simplifiedPacket = JsonConvert.DeserializeObject<CloudHubSimplifiedUsbPacket>(itemStatus);
            // Returned exactly as stored in the packet, with no conversion.
            return simplifiedPacket.BlinkRateHz;
        }

        public string GetBackgroundColor()
        {
            var itemStatus = GetButtonDisplayElement().ItemStatus;
            var simplifiedPacket = JsonConvert.DeserializeObject<CloudHubSimplifiedUsbPacket>(itemStatus);
            // Where yields every pair whose Value equals the packet's background color, and the
            // loop returns on the first one. For example, with pairs {A: x, B: x} enumerated in
            // that order and x in the packet, the result is "A".
            foreach (var kvp in CloudHubSettings.Colors.Where(kvp => kvp.Value == simplifiedPacket.BackgroundColor))
            {
                return kvp.Key.ToString();
            }
            // Reached only when no pair matches, so a caller gets the literal string "Error"
            // rather than an exception.
            return "Error";
        }

        public string GetTextColor()
        {
            var itemStatus = GetButtonDisplayElement().ItemStatus;
            var simplifiedPacket = JsonConvert.DeserializeObject<CloudHubSimplifiedUsbPacket>(itemStatus);
            foreach (var kvp in CloudHubSettings.Colors.Where(kvp => kvp.Value == simplifiedPacket.TextColor))
            {
                return kvp.Key.ToString();
            }
            return "Error";
        }

        public string GetBorderColor()
        {
            var itemStatus = GetButtonDisplayElement().ItemStatus;
            var simplifiedPacket = JsonConvert.DeserializeObject<CloudHubSimplifiedUsbPacket>(itemStatus);
            // Same lookup as the background color, applied to the packet's BorderColor field.
            foreach (var kvp in CloudHubSettings.Colors.Where(kvp => kvp.Value == simplifiedPacket.BorderColor))
            {
                return kvp.Key.ToString();
            }
            return "Error";
        }

        public string GetBlinkChangeColor()
        {
            var itemStatus = GetButtonDisplayElement().ItemStatus;
            var simplifiedPacket = JsonConvert.DeserializeObject<CloudHubSimplifiedUsbPacket>(itemStatus);
            // Matches against the packet's BlinkBackgroundColor field.
            foreach (var kvp in CloudHubSettings.Colors.Where(kvp => kvp.Value == simplifiedPacket.BlinkBackgroundColor))
            {
                return kvp.Key.ToString();
            }
            return "Error";
        }
    }
}
