/*
 * Expand/collapse access: the raw state, IsExpanded and IsCollapsed shortcuts, and commands that
 * change the state.
 */
using System.Windows.Automation;
using System.Windows;

namespace C9UIAutomation.Elements
{
    public interface IElementHasExpandCollapsePattern
    {
        ExpandCollapseState ExpandCollapseState { get; }

        bool IsExpanded { get; }
        bool IsCollapsed { get; }

        void Collapse();
        void Expand();
    }
}
