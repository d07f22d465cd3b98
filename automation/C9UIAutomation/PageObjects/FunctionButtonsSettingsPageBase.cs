/*
 * Models the function buttons settings page, which has a grouped combo box and a volume slider for
 * each of the left, middle and right keys. GetOptionsList turns the list items of a popup into
 * OptionItemPageBase objects. Each of these wraps one item as a button and reads its TextBlock.
 */
namespace C9UIAutomation.PageObjects
{
    using C9UIAutomation.Elements;
    using System.Collections.Generic;

    public class FunctionButtonsSettingsPageBase : CommonSettingsPage
    {
        internal FunctionButtonsSettingsPageBase(IWindowElement windowElement)
            : base(windowElement)
        {
            // This root lookup uses a relative locator, unlike the root lookups of the other
            // settings pages here.
            Element = WaitCreateElement<IElement>(Locate.ByAutomationId("FunctionButtonsSettingsPage", ReferenceType.Relative));
        }

        /// <summary>
        /// Evaluated on every access; nothing is stored by this page.
        /// </summary>
        internal string ItemStatus => this.Element.ItemStatus;

        internal ITextElement GetCloudHubOnText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CloudHubOnText", ReferenceType.Relative));
        }

        internal IGroupedComboBoxElement GetLeftFunctionKeyComboBox()
        {
            return WaitCreateElement<IGroupedComboBoxElement>(Locate.ByAutomationId("LeftKeyComboBox", ReferenceType.Relative));
        }

        internal IHorizontalSliderElement GetLeftFunctionKeyVolumeSlider()
        {
            return WaitCreateElement<IHorizontalSliderElement>(Locate.ByAutomationId("LeftKeyFocusVolumeSlider", ReferenceType.Relative));
        }

        internal IGroupedComboBoxElement GetMiddleFunctionKeyComboBox()
        {
            return WaitCreateElement<IGroupedComboBoxElement>(Locate.ByAutomationId("MiddleKeyComboBox", ReferenceType.Relative));
        }

        internal IHorizontalSliderElement GetMiddleFunctionKeyVolumeSlider()
        {
            return WaitCreateElement<IHorizontalSliderElement>(Locate.ByAutomationId("MiddleKeyFocusVolumeSlider", ReferenceType.Relative));
        }

        internal IGroupedComboBoxElement GetRightFunctionKeyComboBox()
        {
            return WaitCreateElement<IGroupedComboBoxElement>(Locate.ByAutomationId("RightKeyComboBox", ReferenceType.Relative));
        }

        internal IHorizontalSliderElement GetRightFunctionKeyVolumeSlider()
        {
            return WaitCreateElement<IHorizontalSliderElement>(Locate.ByAutomationId("RightKeyFocusVolumeSlider", ReferenceType.Relative));
        }

        internal IEnumerable<OptionItemPageBase> GetOptionsList()
        {
            // Because this is an iterator, nothing is looked up until enumeration starts, and each
            // new enumeration repeats the lookup. The list is found from the Popup class, then its
            // ListBoxItem children.
            var elements = WaitCreateElementList<IButtonElement>(Locate.ByClassName("Popup"),
                Locate.ByClassName("ListBoxItem", ReferenceType.Relative));
            var buttons = elements.GetItems();

            foreach (var button in buttons)
            {
                yield return new OptionItemPageBase(WindowElement, button);
            }
        }
    }

    internal class OptionItemPageBase : PageBase
    {
        /// <summary>
        /// Runs a new text lookup on every read.
        /// </summary>
        internal string Text => GetText().Text;

        /// <summary>
        /// Hides the base Element with an as-cast, so it is null if the stored element is not an
        /// IButtonElement.
        /// </summary>
        internal IButtonElement Element => base.Element as IButtonElement;

        internal OptionItemPageBase(IWindowElement windowElement, IButtonElement element)
            : base(windowElement)
        {
            base.Element = element;
        }

        internal ITextElement GetText()
        {
            return CreateElement<ITextElement>(Locate.ByClassName("TextBlock", ReferenceType.Relative));
        }
    }
}
