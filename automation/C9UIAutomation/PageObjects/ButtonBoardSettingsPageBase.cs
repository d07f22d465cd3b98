/*
 * Binds to the button board settings panel when it is present and hands out its controls. It also
 * builds wrappers for board pages, buttons and call buttons. Each wrapper shares this page's
 * WindowElement. The button grid is read through a list locator, pairing the container id with the
 * item id, and each item is wrapped as a ButtonBoardSettingsButtonPageBase. A single button is
 * reached by an id with its number appended. The momentary, latching and pin controls each have a
 * Try form that reports absence and a Get form that expects the control to be there.
 */
#region Using Directives

using System.Collections.Generic;
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects.Controls;

#endregion

namespace C9UIAutomation.PageObjects
{
    public class ButtonBoardSettingsPageBase : CommonSettingsPage
    {

        internal ButtonBoardSettingsPageBase(IWindowElement windowElement) : base(windowElement)
        {
            // If the panel lookup fails for any reason, the exception is swallowed and Element is
            // left null. Construction still succeeds, and a null Element is how a missing panel
            // shows up.
            try
            {
                Element = WaitCreateElement<IElement>(Locate.ByAutomationId("ButtonBoardSettingsPanel", ReferenceType.Absolute, null));
            }
            catch
            {
                Element = null;
            }
        }

        internal ButtonBoardSettingsPagePageBase GetButtonBoardSettingsPagePageBase(IElement element)
        {
            return new ButtonBoardSettingsPagePageBase(WindowElement, element);
        }

        internal IComboBoxElement GetPageLabelComboBox()
        {
            return this.WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("ButtonBoardPageSearch"));
        }

        internal ITextBoxElement GetCustomPageLabelTextBox()
        {
            return this.WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("CustomPageLabel"));
        }

        internal IElement GetButtonBoardPanel()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("ButtonBoardSettingsButtonPanel"));
        }
        
        internal IElementList<IButtonElement> GetButtonBoardButtonList()
        {
            return WaitCreateElementList<IButtonElement>(Locate.ByAutomationId("ButtonBoardSettingsPageButtonList"), Locate.ByAutomationId("ButtonBoardSettingsPageButton"));
        }

        internal IButtonElement GetButtonBoardButton(int number)
        {
            // The id is the fixed prefix, an underscore and the number, so number 7 looks up
            // "ButtonBoardSettingsPageButton_7".
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId($"{"ButtonBoardSettingsPageButton"}_{number}"));
        }

        internal ButtonBoardSettingsButtonPageBase GetButtonBoardButtonPageBase(IElement element)
        {
            return new ButtonBoardSettingsButtonPageBase(WindowElement, element);
        }

        /// <summary>
        /// The method is lazy: the button list is fetched only when enumeration starts, and each
        /// item is wrapped as it is reached. Enumerating the result twice fetches the list twice.
        /// </summary>
        internal IEnumerable<ButtonBoardSettingsButtonPageBase> GetButtonBoardButtonPageBaseList()
        {
            foreach (var buttonItemPage in GetButtonBoardButtonList().GetItems())
            {
                yield return GetButtonBoardButtonPageBase(buttonItemPage);
            }
        }

        internal IButtonElement GetArrowUpButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ArrowUpBtn"));
        }

        internal IButtonElement GetArrowDownButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ArrowDownBtn"));
        }

        internal ITextElement GetTitleText()
        {
            // This getter uses CreateElement, not the WaitCreateElement form that most getters in
            // this class use.
            return CreateElement<ITextElement>(Locate.ByAutomationId("ButtonBoardSettingsPageTitle"));
        }

        internal ButtonBoardSettingsCallButtonPageBase GetCallButtonPageBase(IElement element)
        {
            return new ButtonBoardSettingsCallButtonPageBase(WindowElement, element);
        }

        internal IElement GetCallButtonAutoCompleteBoxElement()
        {
            return this.WaitCreateElement<IElement>(Locate.ByAutomationId("AutoCompleteTextBox"));
        }

        internal AutoCompleteTextBox<ButtonBoardSettingsCallButtonPageBase> GetCallButtonAutoCompleteBox()
        {
            return new AutoCompleteTextBox<ButtonBoardSettingsCallButtonPageBase>(WindowElement, GetCallButtonAutoCompleteBoxElement());
        }

        /// <summary>
        /// Returns false when the element does not appear, so a test can check whether the
        /// momentary or latching control is shown. GetMomentaryButton and GetLatchingButton use the
        /// same ids.
        /// </summary>
        internal bool TryGetMomentaryButton(out IButtonElement button)
        {
            return TryWaitCreateElement(Locate.ByAutomationId("ButtonBoardMomentaryBtn"), out button);
        }

        internal bool TryGetLatchingButton(out IButtonElement button)
        {
            return TryWaitCreateElement(Locate.ByAutomationId("ButtonBoardLatchBtn"), out button);
        }

        internal IButtonElement GetMomentaryButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ButtonBoardMomentaryBtn"));
        }

        internal IButtonElement GetLatchingButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ButtonBoardLatchBtn"));
        }

        internal bool TryGetPinToggleButton(out IToggleButtonElement button)
        {
            // Unlike the momentary and latching Try methods, this one calls TryCreateElement
            // rather than TryWaitCreateElement.
            return TryCreateElement(Locate.ByAutomationId("Pinned"), out button);
        }

        internal IToggleButtonElement GetPinToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("Pinned"));
        }

        internal IButtonElement GetClearSelectedButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ButtonBoardClearBtn"));
        }

        internal IButtonElement GetSaveLayoutButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ButtonBoardSaveBtn"));
        }

        internal IElement GetPageElement()
        {
            // Uses the same id as the constructor, but without the absolute reference arguments
            // passed there.
            return WaitCreateElement<IElement>(Locate.ByAutomationId("ButtonBoardSettingsPanel"));
        }
    }
}
