/*
 * Page object for the audio broadcast context panel; it adds no members, so only its interfaces
 * set which shared panel operations apply.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class AudioBroadcastTraderButtonContextPanelPage : TraderButtonContextPanelPage, IAudioBroadcastTraderButtonContextPanelPage
    {
        public AudioBroadcastTraderButtonContextPanelPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }
}
