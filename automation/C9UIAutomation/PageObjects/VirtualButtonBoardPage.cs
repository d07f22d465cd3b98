/*
 * Drives a virtual button board window. It reads the on or off state of four LEDs from check
 * boxes, reads the shell title, ticker and page-number text, and presses the board's buttons. LCDs
 * and numbered buttons are picked out of their lists by PositionInSet, and each LCD element is
 * wrapped in its own page object by GetLcdBase. The class has no fields of its own, so it keeps no
 * state between calls beyond the window or process passed to a constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class VirtualButtonBoardPage : VirtualButtonBoardPageBase, IVirtualButtonBoardPage
    {
        public VirtualButtonBoardPage(IWindowElement windowElement) : base(windowElement)
        {
        }

        public VirtualButtonBoardPage(System.Diagnostics.Process process) : base(process)
        {
        }

        /// <summary>
        /// Each LED getter returns the Checked state of its check box, so an LED counts as on
        /// exactly when its box is checked.
        /// </summary>
        public bool LhsLedOn()
        {
            return GetLhsLedCheckBox().Checked;
        }

        public bool RhsLedOn()
        {
            return GetRhsLedCheckBox().Checked;
        }

        public bool MicLedOn()
        {
            return GetMicLedCheckBox().Checked;
        }

        public bool IndicatorLedOn()
        {
            return GetIndicatorLedCheckBox().Checked;
        }

        public IEnumerable<IVirtualButtonBoardLcdPage> GetLcds(Func<IElement, bool> selector = null)
        {
            // A null selector matches every LCD. Items are yielded lazily, so each enumeration
            // re-reads the list.
            foreach (var bbl in GetLcdList().GetItems().Where(selector ?? (e => true)))
            {
                // GetLcdBase wraps each matching list element in an LCD page object, so callers
                // never handle the raw list items.
                yield return GetLcdBase(bbl);
            }
        }

        public IVirtualButtonBoardLcdPage GetLcdAt(int index)
        {
            // Matched on PositionInSet, not list order. The first match wins if positions repeat.
            var element = GetLcds(bbl => bbl.PositionInSet == index).FirstOrDefault();
            // FirstOrDefault gives null when no LCD has this position, and that case becomes an
            // exception naming the index rather than a null return.
            if (element == null) throw new Exception($"Lcd {index} not found");
            return element;
        }

        /// <summary>
        /// The board's fixed buttons are pressed through Invoke on the button element rather than a
        /// Click call.
        /// </summary>
        public void ClickHandsetButton()
        {
            GetHandsetButton().Invoke();
        }
        public void ClickTransferButton()
        {
            GetTransferButton().Invoke();
        }
        public void ClickReleaseButton()
        {
            GetReleaseButton().Invoke();
        }

        public void ClickToggleButton()
        {
            GetToggleButton().Invoke();
        }

        public void ClickUpArrowButton()
        {
            GetUpArrowButton().Invoke();
        }

        public void ClickDownArrowButton()
        {
            GetDownArrowButton().Invoke();
        }

        public void ClickMenuButton()
        {
            GetMenuButton().Invoke();
        }

        public void ClickButton(int index)
        {
            // Buttons are matched by PositionInSet, the same way as LCDs.
            var element = GetButtonBoardButtonList().GetItems().FirstOrDefault(bbb => bbb.PositionInSet == index);
            // An index with no matching position throws here, before anything is pressed.
            if (element == null) throw new Exception($"Button {index} not found");
            element.Invoke();
        }

        public string ShellTitle()
        {
            return GetShellTitleTextElement().Text;
        }

        public string TickerText()
        {
            return GetTickerTextElement().Text;
        }

        public int PageNumber()
        {
            // The page label is read as raw text and parsed with int.TryParse, so a label such as
            // "3" gives 3.
            var buttonBoardPageInfo = GetPageNumberTextElement().Text;
            // A page label that is not a plain integer makes this throw, with the raw text in the
            // message.
            if (int.TryParse(buttonBoardPageInfo, out var number))
            {
                return number;
            }
            throw new Exception("Page 'number' cannot be parsed: " + buttonBoardPageInfo);
        }

        public void Close()
        {
            GetCloseButton().Invoke();
        }
    }
}
