/*
 * Volume-adjust and silence toggle key that keeps a list of the board keys holding it but never
 * turns unselectable, so it can appear several times. It ignores null buttons and can be pinned.
 */
using DrameNix.Contracts;
using C9Logging.Contracts;
 
namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    internal class ToggleSilenceAdjustButton : CallButtonBase
    {
        public ToggleSilenceAdjustButton(ILogService logService) 
            : base(logService, "Adj Vol/ Silence", "Adj Vol/ Silence", CallButtonTypes.Function, ButtonBoardButtonClickMode.Mometary)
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
