/*
 * Variant of the shout ring-down group entry that adds KPI logging. It overrides selection to log
 * provisioning, keeps the base unselect logic, and offers a helper that logs the momentary or
 * latching setting.
 */
using C9Logging.Contracts;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    public class NonMulticastHootButtonBoardButton : ShoutRingDownGroupCallButton, INonMulticastHootCallButton
    {
        public NonMulticastHootButtonBoardButton(ILogService logService, string key, string name, 
                        DrameNix.Common.CallButtonType callButtonType, ButtonBoardButtonClickMode mode = ButtonBoardButtonClickMode.Both)
            : base(logService, key, name, callButtonType, mode) {}


        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
            if (button != null)
            {
                AttachedToButtons.Add(button);
                // After the Add the count is at least one, so IsSelectable becomes false; the
                // inherited unselect sets it back to true once no key holds the entry.
                IsSelectable = AttachedToButtons.Count == 0;

                // The provisioning KPI is written only when the button reports IsDirty.
                if (button.IsDirty)
                {
                    _logService.Kpi($"Non-Multicast-Hoot: {Key} provisioned to button board.");
                }
            }
        }

        /// <summary>
        /// Writes one KPI line naming the key: true logs Latching and false logs Momentary.
        /// </summary>
        public void LogNonMulticastHootMomentaryOrLatchingKpi(bool isLatching)
        {
            if (isLatching)
            {
                _logService.Kpi($"Non-Multicast-Hoot: {Key} set to Latching.");
            }
            else
            {
                _logService.Kpi($"Non-Multicast-Hoot: {Key} set to Momentary.");
            }
        }
    }
}
