/*
 * Wraps one display button of the virtual cloud hub. Its type and status come straight from the
 * wrapped element, and its label, detail, icon and info children are found by fixed automation ids
 * through WaitCreateElement. GetDisplayButton instead builds a button element on the wrapped
 * element itself, so callers can press the whole display button.
 */
using System;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{

    public class VirtualCloudHubDisplayButtonPageBase : PageBase
    {
        public VirtualCloudHubDisplayButtonPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element) { }

        /// <summary>
        /// Type and Status are the raw ItemType and ItemStatus strings of the wrapped element,
        /// returned with no mapping to an enum.
        /// </summary>
        internal string Type => Element.ItemType;
        internal string Status => Element.ItemStatus;

        /// <summary>
        /// Uses the same automation id as GetButtonLabelText, so both return the same element.
        /// </summary>
        internal ITextElement GetButtonTextText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("VirtualCloudHubDisplayButtonLabel"));
        }

        internal ITextElement GetButtonLabelText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("VirtualCloudHubDisplayButtonLabel"));
        }

        /// <summary>
        /// The detail text has its own automation id, separate from the label shared by the two
        /// getters above.
        /// </summary>
        internal ITextElement GetButtonDetailText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("VirtualCloudHubDisplayButtonDetail"));
        }

        internal IButtonElement GetDisplayButton()
        {
            // Built directly with a 10000 timeout instead of going through WaitCreateElement,
            // unlike its sibling getters.
            return new ButtonElement(Locate.ByElement(Element), 10000);
        }

        internal IElement GetLeftIconElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("VirtualCloudHubDisplayButtonLeftIcon"));
        }

        internal ITextElement GetLeftInfoText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("VirtualCloudHubDisplayButtonLeftInfo"));
        }

        /// <summary>
        /// The right side has two icon slots, numbered 0 and 1, and each has its own automation id.
        /// </summary>
        internal IElement GetRightIcon0Element()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("VirtualCloudHubDisplayButtonRightIcon0"));
        }

        internal IElement GetRightIcon1Element()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("VirtualCloudHubDisplayButtonRightIcon1"));
        }

        internal ITextElement GetRightInfoText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("VirtualCloudHubDisplayButtonRightInfo"));
        }
    }
}
