using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Settings > audio tab > left handset
    /// </summary>
    
    //Class for the controls on the left handset/speaker for PC volume, mic etc
    public class LeftHandsetDevicePanel : DevicePanelSuper, ILeftHandsetDevicePanel
    {
        public LeftHandsetDevicePanel(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
            // Sets Element again after the base constructor.
            Element = element;
        }     
    }
}
