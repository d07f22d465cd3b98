/*
 * Momentary, pinnable function call button keyed Focus. Each non-null board button it is placed on
 * is added to AttachedToButtons and logged as a KPI entry, and removal drops it. IsSelectable
 * stays true either way, so many board buttons may hold it.
 */
using C9Logging.Contracts;
using DrameNix.Common;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    class FocusModeButton : CallButtonBase
    {
        public FocusModeButton(ILogService logService) : base(logService, "Focus", "Focus", CallButtonType.Function, ButtonBoardButtonClickMode.Mometary)
        {
        }

        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
            if (button == null)
                return;

            AttachedToButtons.Add(button);

            IsSelectable = true;
            _logService.Kpi("User provisioned Focus button to button board");
        }

        public override void OnUnselected(BoardButton button)
        {
            if (button == null)
                return;

            AttachedToButtons.Remove(button);

            IsSelectable = true;
        }

        public override bool IsPinable => true;
    }
}
