/*
 * Holds two group call buttons that each allow only one key at a time.
 * ShoutRingDownGroupCallButton records the key on selection, and becomes unselectable while
 * attached and selectable again once removed. NonMulticastHootButtonBoardButton reuses that rule
 * and unselect path, adds a KPI on selection only when the chosen key is dirty, and offers a call
 * to log a latching or momentary mode switch.
 */
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    public class NonMulticastHootButtonBoardButton : ShoutRingDownGroupCallButton, INonMulticastHootCallButton
    {
        
        public NonMulticastHootButtonBoardButton(ILogService logService, string key, string name, CallButtonTypes callButtonType, ButtonBoardButtonClickMode mode = ButtonBoardButtonClickMode.Both)
            : base(logService, key, name, callButtonType, mode)
        {
        }

        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
            if (button != null)
            {
                AttachedToButtons.Add(button);
                // Always false after an add, since the count is then at least 1.
                IsSelectable = AttachedToButtons.Count == 0;
                // Only a dirty key logs, so selections that do not mark the key dirty produce no
                // KPI.
                if (button.IsDirty)
                    _logService.Kpi($"Non-Multicast-Hoot: {Key} provisioned to button board.");

            }
        }

        /// <summary>
        /// Logs a latching or momentary KPI from the flag only. It does not change the button's
        /// click mode itself.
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
    public class ShoutRingDownGroupCallButton : CallButtonBase
    {
        public ShoutRingDownGroupCallButton(ILogService logService, string key, string name, CallButtonTypes callButtonType, ButtonBoardButtonClickMode mode = ButtonBoardButtonClickMode.Both)
            : base(logService, key, name, callButtonType, mode)
        {
        }

        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
            if (button != null)
            {
                AttachedToButtons.Add(button);
                IsSelectable = AttachedToButtons.Count == 0;
            }
        }

        public override void OnUnselected(BoardButton button)
        {
            if (button != null)
            {
                AttachedToButtons.Remove(button);
                IsSelectable = AttachedToButtons.Count == 0;
            }
        }

        public override bool IsPinable => true;
    }
}
