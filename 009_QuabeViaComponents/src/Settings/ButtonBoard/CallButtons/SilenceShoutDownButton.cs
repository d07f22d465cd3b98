/*
 * Silence Shout function key, pinable and Mometary, that records each board key it is placed on or
 * removed from while remaining selectable for further placements. Null buttons are skipped.
 */
using DrameNix.Contracts;
using C9Logging.Contracts;
 
namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    internal  class SilenceShoutDownButton : CallButtonBase
    {
        public SilenceShoutDownButton(ILogService logService)
            : base(logService, "Silence Shout", "Silence Shout", CallButtonTypes.Function, ButtonBoardButtonClickMode.Mometary)
        {
        }

        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
            if (button != null)
            {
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
