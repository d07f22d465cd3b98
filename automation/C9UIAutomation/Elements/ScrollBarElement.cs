/*
 * Scroll bar wrapper that exposes the range values as ints and compares Value with MinimumValue
 * and MaximumValue for the end checks.
 */
namespace C9UIAutomation.Elements
{
    public class ScrollBarElement : Element, IScrollBarElement
    {
        /// <summary>
        /// If the range values carry fractions, these casts truncate them, so 99.6 becomes 99 and
        /// the equality checks compare whole parts only.
        /// </summary>
        public int MinimumValue => (int) RangeMinimum;
        public int MaximumValue => (int) RangeMaximum;
        public int LargeChange => (int) RangeLargeChange;
        public int SmallChange => (int) RangeSmallChange;
        public bool IsValueMinimum => Value == MinimumValue;
        public bool IsValueMaximum => Value == MaximumValue;
        public int Value => (int) RangeValue;
        public ScrollBarElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS) : base(locator, timeOutMilliSeconds) { }
    }
}
