/*
 * A page object for the neighbor-setting prompt: a toggle to enable the neighbor feature, a check
 * box to suppress the prompt, and a Next button. Both setters read the control's current state and
 * call Check only when it differs, and the properties route through those setters.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class ChangeNeighborSettingPage : ChangeNeighborSettingPageBase, IChangeNeighborSettingPage
    {
        public ChangeNeighborSettingPage(IWindowElement windowElement) : base(windowElement)
        {
        }

        public bool NeighEnabled
        {
            get { return GetEnableNeighborToggleButton().Checked; }
            set { SetNeighborEnabled(value); }
        }

        public void ClickNext()
        {
            GetNextButton().Invoke();
        }

        /// <summary>
        /// Check receives the wanted state explicitly, but it is still skipped when the box already
        /// matches, so writing the current value performs no UI action.
        /// </summary>
        public void SetSuppressPrompt(bool suppressPrompt)
        {
            ICheckBoxElement suppressPromptCheckBox = GetSuppressPromptCheckBox();
            if (suppressPromptCheckBox.Checked != suppressPrompt)
            {
                suppressPromptCheckBox.Check(suppressPrompt);
            }
        }

        public void SetNeighborEnabled(bool enabled)
        {
            IToggleButtonElement enableNeighborToggleButton = GetEnableNeighborToggleButton();
            if (enableNeighborToggleButton.Checked != enabled)
            {
                enableNeighborToggleButton.Check(enabled);
            }
        }

        public bool SuppressPrompt
        {
            get { return GetSuppressPromptCheckBox().Checked; }
            set { SetSuppressPrompt(value); }
        }
    }
}
