/*
 * Scroll bar contract that exposes its position as integer members (value, bounds, step sizes and
 * end checks) alongside the double-valued range pattern members.
 */
using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public interface IScrollBarElement : IKeyable, IScrollBarAutomationElement, IElementHasRangeValuePattern, IElementHasSynchronizedInputPattern
    {
        int MinimumValue { get; }
        int MaximumValue { get; }
        int LargeChange { get; }
        int SmallChange { get; }
        int Value { get; }
        bool IsValueMinimum { get; }
        bool IsValueMaximum { get; }
    }
}
