/*
 * Reads and drives one call forwarding row. Each text property fetches its named text element
 * inside the row element on every access, with nothing cached, and the divert toggle and the
 * forwarding combo box are also found within that row element. Lookup failures surface as
 * InvalidOperationException.
 */
using System;
using C9UIAutomation.Elements;
using Console = System.Console;

namespace C9UIAutomation.PageObjects.HistoryPages
{
    public class HistoryCallForwardRowPage : HistoryCallForwardRowPageBase, IHistoryCallForwardRowPage
    {

        public HistoryCallForwardRowPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
            
        }

        public string Line
        {
            get
            {
                try
                {
                    // This is the value that HistoryCallForwardPage.SelectRowByLineNumber compares
                    // against.
                    return GetTextElement("CallHistoryForwardExtension", Element).Text;
                }
                catch (InvalidOperationException e)
                {
                    throw new InvalidOperationException();
                }

            }
        }

        public string CallForwardNoAnswer
        {
            get
            {
                try
                {
                    return GetTextElement("CallHistoryForwardNoAnswer", Element).Text;
                }
                catch (InvalidOperationException e)
                {
                    throw new InvalidOperationException();
                }

            }
        }

        public string NoOfRings
        {
            get
            {
                try
                {
                    return GetTextElement("CallHistoryForwardNoOfRing", Element).Text;
                }
                catch (InvalidOperationException e)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public string CallForwardBusy
        {
            get
            {
                try
                {
                    return GetTextElement("CallHistoryForwardBusy", Element).Text;
                }
                catch (InvalidOperationException)
                {
                    throw new InvalidOperationException();
                }
            }
        }
        public void ToggleDivertForExtension(bool isEnabled = true)
        {
            // Clicks the row's toggle at offset (8, 4); the state after the click depends on the
            // state before it.
            GetToggleButtonElement(this.Element).ClickByOffset(8, 4);
        }

        public void ToggleDivertOffForExtension(bool isEnabled = false)
        {
            // Performs the same single click as ToggleDivertForExtension and reads no state first.
            GetToggleButtonElement(this.Element).ClickByOffset(8, 4);
        }

        public IToggleButtonElement DivertToggle
        {
            get
            {
                
                try
                {
                    // Lets callers inspect the toggle's state before choosing whether to click it.
                    return GetToggleButtonElement(Element);
                }
                catch (InvalidOperationException)
                {
                    throw new InvalidOperationException();
                }
            }
        }
        public void SelectForwardingExtension(string ext)
        {
            try
            {
                // Selects the first item whose Name equals ext; when no combo box element is
                // returned, the call does nothing.
                GetComboBoxListElement(this.Element)?.TrySelectItem(el => el.Name == ext);
            }
            catch (InvalidOperationException)
            {
                throw new InvalidOperationException();
            }
        }

        public string GetSelectedForwardingExtension()
        {
            try
            {
                // Returns the Name of the combo box's selected item, or null when no combo box
                // element is returned or nothing is selected.
                return GetComboBoxListElement(this.Element)?.GetSelectedItem()?.Name;
            }
            catch (InvalidOperationException)
            {
                throw new InvalidOperationException();
            }
        }

    }
}
