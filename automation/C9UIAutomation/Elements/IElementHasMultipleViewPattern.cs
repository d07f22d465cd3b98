/*
 * Current view id and the list of view ids the element supports.
 */
using System.Windows.Automation;
using System.Windows;

namespace C9UIAutomation.Elements
{
    public interface IElementHasMultipleViewPattern
    {
        int CurrentView { get; }

        int[] GetSupportedViews();
    }
}
