/*
 * A page object for the touch-mode prompt: one toggle and a Next button that is invoked rather
 * than clicked. The TouchEnabled property routes writes through SetTouchEnabled.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class SetTouchModePage : SetTouchModePageBase, ISetTouchModePage
    {
        public SetTouchModePage(IWindowElement windowElement) : base(windowElement)
        {
        }

        public bool TouchEnabled
        {
            get { return GetEnableTouchModeToggleButton().Checked; }
            set { SetTouchEnabled(value); }
        }

        public void ClickNext()
        {
            GetNextButton().Invoke();
        }

        /// <summary>
        /// Check is called only when the toggle's state differs from the requested one, so writing
        /// the current value does nothing.
        /// </summary>
        public void SetTouchEnabled(bool touchEnabled)
        {
            IToggleButtonElement enableTouchModeToggleButton = GetEnableTouchModeToggleButton();
            if (enableTouchModeToggleButton.Checked != touchEnabled)
            {
                enableTouchModeToggleButton.Check(touchEnabled);
            }
        }
    }
}
