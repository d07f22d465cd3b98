/*
 * Wraps one box-on trader button that has a priority indicator, and reports what it shows. The
 * window and element are handed to TraderButtonPage, and GetData reads the button's visible
 * properties into a dictionary of named strings.
 */
using System.Collections.Generic;
using System.Threading;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects.Buttons
{
    public class CdtBoxOnTraderButtonPage : TraderButtonPage, ICdtBoxOnTraderButtonPage,
        ITraderButtonHasLabel, ITraderButtonHasStatus, ITraderButtonHasButtonLabelText,
        ITraderButtonHasButtonContentText, ITraderButtonHasDeviceText,
        ITraderButtonHasBoxOnLabelText, ITraderButtonHasNotifiedElement,
        ITraderButtonHasVolumeControls, ITraderButtonHasContextMenu,
        ITraderButtonHasCdtPriorityText
    {
        public CdtBoxOnTraderButtonPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }

        public override Dictionary<string, string> GetData()
        {
            // Every GetData call waits a fixed 1.5 seconds before it reads any property, so the
            // values come from the screen as it is after that pause.
            Thread.Sleep(1500);
            // Callers look values up by these fixed key strings. The cast makes the compiler bind
            // Type as declared on TraderButtonPageBase. IsPriorityDisplay is the only non-string
            // value and becomes "True" or "False".
            return new Dictionary<string, string>
            {
                {"Label", Label},
                {"Type", ((TraderButtonPageBase)this).Type},
                {"Status", Status},
                {"ButtonLabel", ButtonLabel},
                {"ButtonContent", ButtonContentText},
                {"Device", DeviceText},
                {"BoxOnLabel", BoxOnLabel},
                {"Priority", Priority},
                {"IsPriorityDisplay", IsPriorityDisplay.ToString()}
            };
        }
    }
}
