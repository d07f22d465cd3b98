/*
 * Group of radio buttons listed as typed items; GetSelectedButton returns the button that is
 * currently selected.
 */
using System.Collections.Generic;

using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public interface IRadioButtonGroupElement : IElementList<IRadioButtonElement>, IElement, IAutomationElement
    {
        List<IRadioButtonElement> GetItems();

        IRadioButtonElement GetSelectedButton();
    }
}
