/*
 * Silence All function key that logs a KPI and records the key on each placement, yet stays
 * selectable so it can fill several keys. A null button is ignored.
 */
using DrameNix.Contracts;
using C9Logging.Contracts;
 
namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    internal  class SilenceAllButton : CallButtonBase
    {
        public SilenceAllButton (ILogService logService) 
            : base(logService, "Silence All", "Silence All", CallButtonTypes.Function, ButtonBoardButtonClickMode.Mometary)
        {
        }

        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
            if (button != null)
            {
                // The KPI is written before the key is recorded, and only for a non-null button.
                _logService.Kpi("Silence All button provisioned from button board");

                AttachedToButtons.Add(button);
                IsSelectable = true;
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
