/*
 * Locates parts of a virtual cloud hub display by automation id: its title, two button stacks,
 * numbered rows, numbered buttons and three navigation buttons with their labels. Each element is
 * awaited through WaitCreateElement. Enum values map to fixed ids, and any unlisted value throws
 * ArgumentOutOfRangeException. Row and button lookups take two steps: the container is located
 * first, then the child is searched relative to it.
 */
using System;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{

    public class VirtualCloudHubDisplayPageBase : PageBase
    {
        public VirtualCloudHubDisplayPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element) { }

        internal string Type => Element.ItemType;

        internal ITextElement GetTitleText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("VirtualCloudHubDisplayTitle"));
        }

        internal IElement GetButtonStackElement(VirtualCloudHubButtonStack buttonStack)
        {
            var automationId = buttonStack switch
            {
                VirtualCloudHubButtonStack.LeftButtonStack => "VirtualCloudHubDisplayButtonStackLeft",
                VirtualCloudHubButtonStack.RightButtonStack => "VirtualCloudHubDisplayButtonStackRight",
                _ => throw new ArgumentOutOfRangeException()
            };

            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId(automationId));
        }

        /// <summary>
        /// The index is appended to the id, so index 3 looks up "VirtualCloudHubDisplayRow_3".
        /// </summary>
        internal IElement GetDisplayRowContainerElement(int index)
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("VirtualCloudHubDisplayRow_" + index.ToString()));
        }

        internal IElement GetDisplayRowElement(int index)
        {
            // The unsuffixed row id is searched relative to the numbered container, so only the
            // row inside container index is matched.
            return WaitCreateElement<IElement>(Locate.ByAutomationId("VirtualCloudHubDisplayRow", ReferenceType.Relative, GetDisplayRowContainerElement(index)));
        }

        internal IButtonElement GetButton(VirtualCloudHubButtonStack buttonStack, int buttonIndex)
        {
            // The button id is searched within the chosen stack, so the same index in the left and
            // right stacks resolves to different buttons. For example, (RightButtonStack, 2) looks
            // for "VirtualCloudHubButton_2" under "VirtualCloudHubDisplayButtonStackRight".
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("VirtualCloudHubButton_" + buttonIndex.ToString(), ReferenceType.Relative, GetButtonStackElement(buttonStack)));
        }

        internal IButtonElement GetNavigationButton(VirtualCloudHubNavigationButton navigationButton)
        {
            var automationId = navigationButton switch
            {
                VirtualCloudHubNavigationButton.LeftNavigationButton => "VirtualCloudHubNavigationButtonLeft",
                VirtualCloudHubNavigationButton.MiddleNavigationButton => "VirtualCloudHubNavigationButtonMiddle",
                VirtualCloudHubNavigationButton.RightNavigationButton => "VirtualCloudHubNavigationButtonRight",
                _ => throw new ArgumentOutOfRangeException()
            };

            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId(automationId));
        }

        internal ITextElement GetNavigationButtonTextElement(VirtualCloudHubNavigationButton navigationButton)
        {
            var automationId = navigationButton switch
            {
                VirtualCloudHubNavigationButton.LeftNavigationButton => "VirtualCloudHubNavigationButtonTextLeft",
                VirtualCloudHubNavigationButton.MiddleNavigationButton => "VirtualCloudHubNavigationButtonTextMiddle",
                VirtualCloudHubNavigationButton.RightNavigationButton => "VirtualCloudHubNavigationButtonTextRight",
                _ => throw new ArgumentOutOfRangeException()
            };

            return WaitCreateElement<ITextElement>(Locate.ByAutomationId(automationId));
        }

        /// <summary>
        /// Wraps the row element in a row page base that shares this window element; each call
        /// locates the row again.
        /// </summary>
        internal VirtualCloudHubDisplayRowPageBase GetDisplayRowPageBase(int index)
        {
            return new VirtualCloudHubDisplayRowPageBase(WindowElement, GetDisplayRowElement(index));
        }
    }
}
