/*
 * Locators for the Virtual Button Board window: its LCD displays, soft buttons, LED check boxes,
 * handset, transfer, release, toggle, arrow and menu buttons, title, ticker, page number and close
 * button. The window is attached through its process with the title "Virtual Button Board" and
 * mouse input. Its default, minimum and maximum sizes are all set to 1050 by 400. GetLcdList finds
 * the LCD elements, and GetLcdBase wraps any one of them in an LCD page object for reading its
 * text lines.
 */
using System.Diagnostics;
using System.Drawing;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class VirtualButtonBoardPageBase : WindowPage
    {
        /// <summary>
        /// Chains to the process constructor with the process that GetProcess returns for the
        /// window element, so both paths attach the same way.
        /// </summary>
        internal VirtualButtonBoardPageBase(IWindowElement windowElement) : this(GetProcess(windowElement))
        {
            
        }
        
        internal VirtualButtonBoardPageBase(Process process) : base(process, "Virtual Button Board", InputMode.Mouse)
        {
            // The same Size goes to default, minimum and maximum, fixing the expected window size
            // at 1050 by 400.
            var size = new Size(1050, 400);
            DefaultWindowSize = size;
            MinimumWindowSize = size;
            MaximumWindowSize = size;
        }

        internal IElementList<IElement> GetLcdList()
        {
            // Returns every ButtonDisplay element, one per LCD, and each can be passed to
            // GetLcdBase.
            return WaitCreateElementList<IElement>(Locate.ByAutomationId("ButtonDisplay"));
        }
        
        internal IVirtualButtonBoardLcdPage GetLcdBase(IElement element) =>
            new VirtualButtonBoardLcdPage(WindowElement, element);

        internal IElementList<IButtonElement> GetButtonBoardButtonList()
        {
            // Scopes the search to this window's Element and collects every SoftButton under it.
            return WaitCreateElementList<IButtonElement>(
                Locate.ByElement(Element),
                Locate.ByAutomationId("SoftButton"));
        }
        
        internal ICheckBoxElement GetLhsLedCheckBox()
        {
            // LED states are exposed through check box elements: LedLHS here, then LedRHS, LedMic
            // and LedIndicator.
            return WaitCreateElement<ICheckBoxElement>(Locate.ByAutomationId("LedLHS"));
        }
         
        internal ICheckBoxElement GetRhsLedCheckBox()
        {
            return WaitCreateElement<ICheckBoxElement>(Locate.ByAutomationId("LedRHS"));
        }
        
        internal ICheckBoxElement GetMicLedCheckBox()
        {
            return WaitCreateElement<ICheckBoxElement>(Locate.ByAutomationId("LedMic"));
        }
        
        internal ICheckBoxElement GetIndicatorLedCheckBox()
        {
            return WaitCreateElement<ICheckBoxElement>(Locate.ByAutomationId("LedIndicator"));
        }
        
        internal IButtonElement GetHandsetButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ButtonHandset"));
        }
        
        internal IButtonElement GetTransferButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ButtonTransfer"));
        }
        
        internal IButtonElement GetReleaseButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ButtonRelease"));
        }
        
        internal IButtonElement GetToggleButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ButtonToggle"));
        }
        
        internal IButtonElement GetUpArrowButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ButtonUpArrow"));
        }
        
        internal IButtonElement GetDownArrowButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ButtonDownArrow"));
        }
        
        internal IButtonElement GetMenuButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ButtonMenu"));
        }
        
        internal ITextElement GetShellTitleTextElement()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("dramenixTitle"));
        }
        
        internal ITextElement GetTickerTextElement()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("Ticker"));
        }
        
        internal ITextElement GetPageNumberTextElement()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("PageNo"));
        }
        
        /// <summary>
        /// Uses the same PART_Close automation id as the trader window's close button.
        /// </summary>
        internal IButtonElement GetCloseButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("PART_Close"));
        }
    }
}
