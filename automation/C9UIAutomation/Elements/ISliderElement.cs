/*
 * Slider with an integer value and bounds alongside the double range pattern; SetValue lets the
 * caller choose how the value is applied, with UI Automation as the default.
 */
using System.Windows.Automation;
using DrameNix.Common.Automation;

namespace C9UIAutomation.Elements
{
    public interface ISliderElement : ISliderAutomationElement, IElementHasRangeValuePattern, IElementHasSynchronizedInputPattern
    {
        int Value { get; }

        int MaximumValue { get; }

        int MinimumValue { get; }

        void SetValue(int value, SliderControlType controlType = SliderControlType.UiAutomation);
    }
}
