// Stands in for the combo box touch support, which no part holds: written from its caller
// (TouchModeComboBoxDropdownBehavior), which clears its state through TouchSupportScrollViewer,
// so the drop-down's scroll viewer is handled there.
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DrameNix.Common.Wpf.TouchSupport
{
    public static class TouchSupportComboBox
    {
        public static IntPtr ProcessTouchMessage(int msg, IntPtr wParam, ref bool handled, ScrollViewer scrollViewer, ScrollBar verticalScrollBar)
        {
            return TouchSupportScrollViewer.ProcessTouchMessage(msg, wParam, ref handled, scrollViewer, verticalScrollBar);
        }
    }
}
