/*
 * Wraps one speed-dial trader button that carries extension, instance and privacy details, and
 * reports what it shows. The window and element are passed to TraderButtonPage, and GetData
 * collects the visible values into a dictionary keyed by name.
 */
using System.Collections.Generic;
using System.Threading;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects.Buttons
{
    public class CdtSpeedDialTraderButtonPage : TraderButtonPage, ICdtSpeedDialTraderButtonPage,
        ITraderButtonHasLabel, ITraderButtonHasStatus, ITraderButtonHasButtonLabelText,
        ITraderButtonHasButtonContentText, ITraderButtonHasDeviceText,
        ITraderButtonHasExtensionNumberText, ITraderButtonHasInstanceIdText,
        ITraderButtonHasBoxOnLabelText, ITraderButtonHasVolumeControls, ITraderButtonHasContextMenu,
        ITraderButtonHasCdtPrivacyText
    {
        public CdtSpeedDialTraderButtonPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }

        public override Dictionary<string, string> GetData()
        {
            // Fixed 1.5 second pause on every call, before any property is read, so a test that
            // calls GetData in a loop pays this delay each time.
            Thread.Sleep(1500);
            // Unlike the box-on button, this has no Device entry. It adds ExtensionNumber,
            // Instance and Privacy instead. The cast binds Type as declared on
            // TraderButtonPageBase, and the privacy flag is stored as "True" or "False".
            return new Dictionary<string, string>
            {
                {"Label", Label},
                {"Type", ((TraderButtonPageBase)this).Type},
                {"Status", Status},
                {"ButtonLabel", ButtonLabel},
                {"ButtonContent", ButtonContentText},
                {"ExtensionNumber", ExtensionNumber},
                {"Instance", InstanceId},
                {"BoxOnLabel", BoxOnLabel},
                {"Privacy", Privacy},
                {"IsPrivacyDisplayed", IsPrivacyDisplayed.ToString()}
            };
        }
    }
}
