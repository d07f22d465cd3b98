/*
 * Wraps one row of the virtual cloud-hub display and finds the parts a row may show. These are a
 * simple call-well text, a label with up to three info lines, left and right icons, and, in a duo
 * row, one display button on each side. GetDisplayButtonPageBase turns a side's button into a
 * VirtualCloudHubDisplayButtonPageBase, so callers can read that button's own label, detail and
 * icons.
 */
using System;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{

    /// <summary>
    /// Base for one display row. Getters cover both simple and detailed call-well layouts, and each
    /// getter waits only for its own element.
    /// </summary>
    public class VirtualCloudHubDisplayRowPageBase : PageBase
    {
        public VirtualCloudHubDisplayRowPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element) { }

        /// <summary>
        /// Type and Status expose the row element's raw ItemType and ItemStatus strings.
        /// </summary>
        internal string Type => Element.ItemType;
        internal string Status => Element.ItemStatus;

        internal ITextElement GetSimpleCallWellTextElement()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("VirtualCloudHubSimpleCallWellText"));
        }



        internal ITextElement GetCallWellLabelTextElement()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("VirtualCloudHubCallWellLabelText"));
        }

        /// <summary>
        /// The three info lines are numbered One to Three, and each is located by its own
        /// automation id.
        /// </summary>
        internal ITextElement GetCallWellInfoOneTextElement()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("VirtualCloudHubCallWellInfoOneText"));
        }

        internal ITextElement GetCallWellInfoTwoTextElement()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("VirtualCloudHubCallWellInfoTwoText"));
        }
        
        internal ITextElement GetCallWellInfoThreeTextElement()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("VirtualCloudHubCallWellInfoThreeText"));
        }

        internal IElement GetLeftIconElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("VirtualCloudHubCallWellLeftIcon"));
        }

        internal IElement GetRightIconElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("VirtualCloudHubCallWellRightIcon"));
        }

        /// <summary>
        /// A duo row holds one display button per side. Each has the same id, so the lookup is made
        /// relative to the side's parent.
        /// </summary>
        internal IElement GetDisplayButtonElement(VirtualCloudHubButtonStack buttonStack)
        {
            // The side is chosen first, and any value other than Left or Right throws
            // ArgumentOutOfRangeException before the button lookup starts.
            var parentStack = buttonStack switch
            {
                VirtualCloudHubButtonStack.LeftButtonStack => WaitCreateElement<IElement>(Locate.ByAutomationId("VirtualCloudHubDuoDisplayRowLeft")),
                VirtualCloudHubButtonStack.RightButtonStack => WaitCreateElement<IElement>(Locate.ByAutomationId("VirtualCloudHubDuoDisplayRowRight")),
                _ => throw new ArgumentOutOfRangeException()
            };

            // The button is searched relative to the parent found above, so each side resolves
            // within its own half of the row.
            return WaitCreateElement<IElement>(Locate.ByAutomationId("VirtualCloudHubDisplayButton", ReferenceType.Relative, parentStack));
        }

        public VirtualCloudHubDisplayButtonPageBase GetDisplayButtonPageBase(VirtualCloudHubButtonStack buttonStack)
        {
            // The new page shares this row's window element but wraps only the button found for
            // the chosen side.
            return new VirtualCloudHubDisplayButtonPageBase(WindowElement, GetDisplayButtonElement(buttonStack));
        }
    }
}
