/*
 * Wraps one leg row of a call well so tests can read the far end's name and number and the
 * appearance instance label, set mute, and release the leg, looking each control up again through
 * the base class getters.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CallWellLegRowPage : CallWellLegRowPageBase, ICallWellLegRowPage
    {
        public CallWellLegRowPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public string Name()
        {
            return GetFarEndNameText().Text;
        }

        public string Number()
        {
            return GetFarEndNumberText().Text;
        }

        public string AppearanceInstanceLabel()
        {
            return GetAppearanceInstanceLabelText().Text;
        }

        /// <summary>
        /// Mute and unmute read the toggle's checked state first and click only when it differs, so
        /// calling either twice leaves the state as asked instead of flipping it back.
        /// </summary>
        public void MuteCall()
        {
            var muteToggle = GetMuteToggleButton();
            if (!muteToggle.Checked)
                muteToggle.Click();
        }

        public void UnmuteCall()
        {
            var muteToggle = GetMuteToggleButton();
            if (muteToggle.Checked)
                muteToggle.Click();
        }

        public void Release()
        {
            GetLegReleaseButton().Click();
        }
    }
}
