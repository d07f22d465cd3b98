// Stands in for C9UIAutomation.Elements.ITreeViewElement, which the parts name but do not hold: written from its implementers and callers.
using DrameNix.Common.Automation;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Automation;
using System;
namespace C9UIAutomation.Elements
{
    public interface ITreeViewElement : IElementList<ITreeViewItemElement>
    {
        bool HasScrolledToBottom { get; }
        void ScrollToTop();
        void ScrollVertical(ScrollAmount amount);
        bool VerticallyScrollable { get; }
    }
}
