/*
 * Reads and sets the microphone boost on the audio settings panel, finding the boost slider and
 * its value text by automation id; the other device controls come from DevicePanelSuper.
 */
using C9UIAutomation.Elements;
using System.Windows;
using System.Windows.Automation;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Settings > audio tab > microphone
    /// </summary>
    public class MicrophoneDevicePanel : DevicePanelSuper, IMicrophoneDevicePanel
    {
        public MicrophoneDevicePanel(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
            Element = element;
        }

      
        internal IHorizontalSliderElement GetMicBoostSlider()
        {
            return WaitCreateElement<IHorizontalSliderElement>(Locate.ByAutomationId(
                "AudioMicphoneBoostSld"));
        }
        
        internal ITextElement GetMicBoostText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId(
            "AudioMicBoostValueBlk"));
        }

        //Method to get the Mic boost level
        public int GetMicBoostLevel()
        {
            // int.TryParse leaves micboost at 0 when the text is not a whole number, so a blank or
            // non-numeric label reads as 0, the same as a real boost of zero.
            var result = int.TryParse(GetMicBoostText().Text, out int micboost);
            return micboost;
        }

        //Method to adjust the Mic boost level
        public void AdjustMicBoost(int level)
        {
            GetMicBoostSlider().SetValue(level);
        }      
    }     
}
