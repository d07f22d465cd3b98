/*
 * Triggers the element's default action through the invoke pattern.
 */
using System.Windows.Automation;
using System.Windows;

namespace C9UIAutomation.Elements
{
    public interface IElementHasInvokePattern
    {
        void Invoke();
    }
}
