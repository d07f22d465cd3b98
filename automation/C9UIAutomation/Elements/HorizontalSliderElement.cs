/*
 * Moves a horizontal slider toward a target value by simulated input, with one override for each
 * non-default strategy that the base SetValue dispatches to. Each override reads the current
 * Value, fixes the direction once, and builds an action that repeats a single input: a page key, a
 * repeat-button click, a track click, a thumb drag step or a wheel turn. After the input, a
 * condition re-reads Value and ends the loop at or past the target, or when the value stops
 * changing. The previous reading lives in the captured local lastValue, which the condition
 * updates on every check.
 */
using System.Drawing;
using DrameNix.Common.Automation;

namespace C9UIAutomation.Elements
{
    /// <summary>
    /// Horizontal slider; "up" means a rising value, which lies toward the right.
    /// </summary>
    public class HorizontalSliderElement : SliderElement, IHorizontalSliderElement
    {
        public HorizontalSliderElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS)
            : base(locator, timeOutMilliSeconds)
        {
        }

        protected override IAction KeyboardAction(int targetValue)
        {
            // SetValue returns before dispatch when Value already equals the target, so up is
            // false only when the target lies below.
            int lastValue = Value;
            bool up = lastValue < targetValue;
            // Shifted one step against the direction, so the first check never counts as a stall.
            lastValue += up ? -1 : 1;
            var pageKey = up ? Win32Input.KeyCode.PAGEUP : Win32Input.KeyCode.PAGEDOWN;

            return new Actions(InputMode)
                .Click(this)
                .Repeat(
                    new Actions(InputMode).SendKeys(pageKey),
                    () =>
                    {
                        var newValue = Value;
                        // Trace: start 40, target 70, page size 10, so lastValue starts at 39. The
                        // reads 50, 60 and 70 differ from the one before, and 70 >= 70 stops the
                        // loop. If the key has no effect, the first read of 40 differs from 39,
                        // but the next read of 40 matches and stops the loop after one extra
                        // press.
                        var firstRun = lastValue == newValue;
                        lastValue = newValue;
                        // Stops at or past the target, or once two consecutive reads return the
                        // same value.
                        return (up && newValue >= targetValue || !up && newValue <= targetValue) || firstRun;
                    });
        }

        protected override IAction ButtonAction(int targetValue)
        {
            var lastValue = Value;
            var up = lastValue < targetValue;
            lastValue += up ? -1 : 1;

            // "R2" increases and "R1" decreases.
            var button = up ? GetR2Button() : GetR1Button();

            // The 50 ms pause after each click lets the slider update before the condition reads
            // Value.
            return new RepeatAction(new Actions(button, InputMode)
                .Click()
                .Sleep(50), () =>
                {
                    var newValue = Value;
                    var firstRun = lastValue == newValue;
                    lastValue = newValue;
                    return (up && newValue >= targetValue || !up && newValue <= targetValue) || firstRun;
                });
        }

        protected override IAction PointerClickAction(int targetValue)
        {
            int lastValue = Value;
            bool up = lastValue < targetValue;
            lastValue += up ? -1 : 1;
            var step = 1;
            // Clicks 1 px inside the right edge when raising or the left edge when lowering, at
            // the vertical click point.
            var trackPoint = new Point(up ? (BoundingRect.X + BoundingRect.Width) - step : BoundingRect.X + step, ClickablePoint.Y);
            return new Actions(InputMode)
                .Repeat(
                    new Actions(InputMode)
                        .Click(trackPoint),
                    () =>
                    {
                        var newValue = Value;
                        var firstRun = lastValue == newValue;
                        lastValue = newValue;
                        return (up && newValue >= targetValue || !up && newValue <= targetValue) || firstRun;
                    });
        }

        protected override IAction PointerDragAction(int targetValue)
        {
            int lastValue = Value;
            bool up = lastValue < targetValue;
            lastValue += up ? -1 : 1;

            // The thumb stays pressed while each step moves the pointer MouseMoveStep pixels to
            // the right to raise or to the left to lower, and Release comes only after the loop
            // ends.
            return new Actions(InputMode)
                .ClickAndHold(GetThumbButton())
                .Repeat(
                    new Actions(InputMode)
                    .MoveByOffset(up ? MouseMoveStep : -MouseMoveStep, 0),
                    () =>
                    {
                        var newValue = Value;
                        var firstRun = lastValue == newValue;
                        lastValue = newValue;
                        return (up && newValue >= targetValue || !up && newValue <= targetValue) || firstRun;
                    })
                .Release();
        }

        protected override IAction MouseWheelAction(int targetValue)
        {
            var lastValue = Value;
            var up = lastValue < targetValue;
            lastValue += up ? -1 : 1;

            // Moves the pointer over the slider first so the wheel rotation reaches it, and always
            // uses mouse input.
            return new Actions(InputMode.Mouse)
                .MoveTo(this)
                .Repeat(
                new Actions(InputMode.Mouse).MouseWheelRotate(up ? 1 : -1),
                () =>
                {
                    var newValue = Value;
                    var firstRun = lastValue == newValue;
                    lastValue = newValue;
                    // Without parentheses this matches the other conditions, because && binds
                    // tighter than ||.
                    return up && newValue >= targetValue || !up && newValue <= targetValue || firstRun;
                });
        }
    }
}
