/*
 * Shared base for the virtual cloud hub screen-row page objects. It keeps the row's UI element and
 * supplies internal finders that the concrete row classes call. The text finders each wait for one
 * element by automation id and return it as a text element. GetDuoRowButtonDisplay finds the left
 * or right half of a two-button row, reads the item type of the button display inside it, and
 * builds the matching page class. The page it returns wraps the half-row element, not the inner
 * display.
 */
using System;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public abstract class VirtualCloudHubScreenRowPageBase : PageBase
    {
        /// <summary>
        /// Set once by the constructor; none of the finders in this class read it.
        /// </summary>
        protected IElement UiElement { get; }

        protected VirtualCloudHubScreenRowPageBase(IWindowElement windowElement, IElement uiElement)
            : base(windowElement)
        {
            this.UiElement = uiElement;
        }

        internal ITextElement GetSimpleCallWellTextElement()
        {
            // None of these text lookups passes a relative reference, whereas the duo lookup below
            // anchors its inner search on the half-row it found.
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("VirtualCloudHubSimpleCallWellText"));
        }

        internal ITextElement GetCallWellLabelTextElement()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("VirtualCloudHubCallWellLabelText"));
        }
        internal ITextElement GetCallWellInfoOneTextElement()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("VirtualCloudHubCallWellInfoOneText"));
        }
        internal ITextElement GetCallWellInfoTwoTextElement()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("VirtualCloudHubCallWellInfoTwoText"));
        }
        internal ITextElement GetCallWellInfoThreeTextElement()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("VirtualCloudHubCallWellInfoThreeText"));
        }
        internal IVirtualCloudHubButtonDisplayPage GetDuoRowButtonDisplay(bool isLeft)
        {
            // isLeft true gives the Left id, false gives the Right id.
            var buttonRowId = isLeft ? "VirtualCloudHubDuoDisplayRowLeft" : "VirtualCloudHubDuoDisplayRowRight";
            var buttonRow = this.WaitCreateElement<IElement>(Locate.ByAutomationId(buttonRowId));
            // Searched relative to the half-row just found, so the display is taken from inside
            // the chosen half.
            var buttonDisplay = this.WaitCreateElement<IElement>(Locate.ByAutomationId("VirtualCloudHubButtonDisplay", ReferenceType.Relative, buttonRow));
            // The display's ItemType string is converted to the button-type enum, and that value
            // picks the page class below.
            var itemType = buttonDisplay.ItemType.ToVirtualCloudHubButtonType();
            switch (itemType)
            {
                case VirtualCloudHubButtonType.Simple:
                    return new VirtualCloudHubSimpleButtonDisplayPage(WindowElement, buttonRow);
                case VirtualCloudHubButtonType.Standard:
                    return new VirtualCloudHubStandardButtonDisplayPage(WindowElement, buttonRow);
                case VirtualCloudHubButtonType.Clear:
                    return new VirtualCloudHubClearButtonDisplayPage(WindowElement, buttonRow);
                case VirtualCloudHubButtonType.History:
                    return new VirtualCloudHubHistoryButtonDisplayPage(WindowElement, buttonRow);
                case VirtualCloudHubButtonType.Empty:
                    return new VirtualCloudHubEmptyButtonDisplayPage(WindowElement, buttonRow);
            }

            // Any converted type with no case above ends here as an ArgumentOutOfRangeException
            // that carries no message or parameter name.
            throw new ArgumentOutOfRangeException();
        }
    }
}
