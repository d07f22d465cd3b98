/*
 * Toggle state, with a toggle that always flips and an overload that takes the wanted state.
 */
using System.Windows.Automation;
using System.Windows;

namespace C9UIAutomation.Elements
{
    public interface IElementHasTogglePattern
    {
        ToggleState ToggleState { get; }
        void Toggle();
        void Toggle(bool check);
    }
}
