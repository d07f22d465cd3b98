/*
 * Focus function key that records each board key it is placed on but stays selectable, so it can
 * fill several keys. Each placement logs a KPI. Null buttons are ignored.
 */
using DrameNix.Contracts;
using C9Logging.Contracts;
 
namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    internal  class FocusModeButton : CallButtonBase
    {
        public FocusModeButton(ILogService logService) 
            : base(logService, "Focus", "Focus", CallButtonTypes.Function, ButtonBoardButtonClickMode.Mometary)
        {

        }

        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
            if (button != null)
            {
                AttachedToButtons.Add(button);
                IsSelectable = true;

                _logService.Kpi("User provisioned Focus button to button board");
            }
        }

        public override void OnUnselected(BoardButton button)
        {
            if (button != null)
            {
                AttachedToButtons.Remove(button);
                IsSelectable = true;
            }
        }

        public override bool IsPinable => true;
    }
}
