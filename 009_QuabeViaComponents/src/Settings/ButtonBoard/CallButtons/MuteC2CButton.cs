/*
 * C2C Mute function key that tracks the board keys it sits on without ever becoming unselectable,
 * so several keys may carry it. A null button is ignored on both select and unselect.
 */
using DrameNix.Contracts;
using C9Logging.Contracts;
 
namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    internal  class MuteC2CButton : CallButtonBase
    {
        public MuteC2CButton(ILogService logService) 
            : base(logService, "C2C Mute", "C2C Mute", CallButtonTypes.Function, ButtonBoardButtonClickMode.Mometary)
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
