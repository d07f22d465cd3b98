/*
 * Supplies the five input strategies for a vertical slider. Each one reads Value, sets up to true
 * when Value is below the target, and builds an action that repeats one input step while a stop
 * check reads Value again. The check stops once the target is reached or passed, or when Value
 * hasn't changed since the previous check, so an input that no longer moves the slider ends the
 * loop. Despite its name, firstRun holds that no-change test.
 */
using System.Drawing;
using DrameNix.Common.Automation;

namespace C9UIAutomation.Elements
{
    public class VerticalSliderElement : SliderElement, IVerticalSliderElement, IElement, ISliderElement, IAutomationElement
    {
        public VerticalSliderElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS)
          : base(locator, timeOutMilliSeconds)
        {
        }

        protected override IAction KeyboardAction(int targetValue)
        {
            int lastValue = Value;
            bool up = lastValue < targetValue;
            // Seeding lastValue one step from the start, on the side away from the target, keeps
            // the first check from reading as no change. For example, from 40 toward 60 lastValue
            // is 39: checks reading 50 then 60 stop at 60, while reading 40 twice stops on the
            // second check.
            lastValue += up ? -1 : 1;
            var pageKey = up ? Win32Input.KeyCode.PAGEUP : Win32Input.KeyCode.PAGEDOWN;

            // One click on the slider comes before the repeated PAGEUP or PAGEDOWN presses.
            return new Actions(InputMode)
                .Click(this)
                .Repeat(
                    new Actions(InputMode).SendKeys(pageKey),
                    () =>
                    {
                        var newValue = Value;
                        var firstRun = lastValue == newValue;
                        lastValue = newValue;
                        return (up && newValue >= targetValue || !up && newValue <= targetValue) || firstRun;
                    });
        }

        protected override IAction ButtonAction(int targetValue)
        {
            int lastValue = Value;
            bool up = lastValue < targetValue;
            lastValue += up ? -1 : 1;

            // Raising clicks the IncreaseLarge button and lowering clicks the R1 button, with
            // Sleep(50) after each click before the check.
            var button = up ? GetLargeIncreaseButton() : GetR1Button();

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
            // Each click lands on the track one unit inside the top edge to raise or the bottom
            // edge to lower, at the clickable point's X.
            var trackPoint = new Point(ClickablePoint.X, up ? BoundingRect.Y + step : BoundingRect.Y + BoundingRect.Height - step);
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

            // The thumb stays pressed while the pointer moves MouseMoveStep up (negative Y) to
            // raise or down to lower, and is released after the loop.
            return new Actions(InputMode)
                .ClickAndHold(GetThumbButton())
                .Repeat(
                    new Actions(InputMode)
                    .MoveByOffset(0, up ? -MouseMoveStep : MouseMoveStep),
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

            // The wheel always uses InputMode.Mouse, whatever the slider's own InputMode, turning
            // one click up to raise or one down to lower.
            return new Actions(InputMode.Mouse)
                .Repeat(
                new Actions(InputMode.Mouse).MouseWheelRotate(this, up ? 1 : -1),
                () =>
                {
                    var newValue = Value;
                    var firstRun = lastValue == newValue;
                    lastValue = newValue;
                    return up && newValue >= targetValue || !up && newValue <= targetValue || firstRun;
                });
        }
    }
}
