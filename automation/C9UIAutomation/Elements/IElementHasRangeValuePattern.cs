/*
 * Range value access: bounds, small and large step sizes, the current value, a read-only flag, and
 * a setter that takes a double.
 */
using System.Windows.Automation;
using System.Windows;

namespace C9UIAutomation.Elements
{
    public interface IElementHasRangeValuePattern
    {
        bool RangeIsReadOnly { get; }
        double RangeLargeChange { get; }
        double RangeMaximum { get; }
        double RangeMinimum { get; }
        double RangeSmallChange { get; }
        double RangeValue { get; }
        void RangeSetValue(double value);
    }
}
