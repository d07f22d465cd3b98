/*
 * Controls one neighbor entry in settings: it reads the entry's name and toggle state, switches
 * the toggle to a requested state and removes the entry.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects.SettingsPages
{
    public class NeighborPage : NeighborPageBase, INeighborPage
    {
        public string NeighborName => GetNeighborNameText().Text;

        internal NeighborPage(IWindowElement windowElement, IElement element) :base(windowElement, element)
        {
        }
        public void Toggle(bool on)
        {
            // Waits, up to the helper's timeout, for the entry to become enabled before its toggle
            // is read.
            Utils.IsTrueBeforeTimeOut(() => { return Element.IsEnabled; });

            // Clicks only when the state differs, so Toggle(true) on an entry that is already on
            // does nothing.
            if (GetNeighborToggle().Checked != on)
            {
                GetNeighborToggle().Click();
            }
        }
        public bool GetIsToggledOn()
        {
            return GetNeighborToggle().Checked;
        }
        public void Remove()
        {
            // Moves to the entry and waits for it to be enabled before invoking its remove button.
            Element.MoveToElement();

            Utils.IsTrueBeforeTimeOut(() => { return Element.IsEnabled; });
            
            var button = GetRemoveNeigborButton();
            button.Invoke();
        }
    }
}
