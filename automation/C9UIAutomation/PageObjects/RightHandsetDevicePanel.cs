using System.Windows.Automation;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Settings > audio tab > right handset
    /// </summary>
    
    //Class for the sommon controls on the right handset/speaker
    public class RightHandsetDevicePanel : DevicePanelSuper, IRightHandsetDevicePanel
    {
        /// <summary>
        /// Adds no controls of its own beyond the shared panel.
        /// </summary>
        public RightHandsetDevicePanel(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
            // Sets Element again after the base constructor.
            Element = element;
        }
    }
}
