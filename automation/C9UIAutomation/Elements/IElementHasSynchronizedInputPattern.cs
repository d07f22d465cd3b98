/*
 * Starts or cancels listening for a chosen kind of synchronized input.
 */
using System.Windows.Automation;
using System.Windows;

namespace C9UIAutomation.Elements
{
    public interface IElementHasSynchronizedInputPattern
    {
        void Cancel();
        void StartListening(SynchronizedInputType inputType);
    }
}
