/*
 * Radio button with text, an enabled flag and click, selectable through the selection-item pattern
 * members.
 */
using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public interface IRadioButtonElement : IElement, IAutomationElement, IClickable, IContextClickable, IHasEnable, IRadioButtonAutomationElement, IElementHasSelectionItemPattern, IElementHasSynchronizedInputPattern
    {
        string Text { get; }
    }
}
