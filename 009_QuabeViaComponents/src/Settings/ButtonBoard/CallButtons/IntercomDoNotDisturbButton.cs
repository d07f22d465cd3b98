/*
 * Intercom do-not-disturb key that records every board key holding it yet stays selectable, so it
 * can appear on several keys. Null buttons change nothing. It is pinable, in Mometary mode.
 */
using DrameNix.Contracts;
using C9Logging.Contracts;
 
namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    internal class IntercomDoNotDisturbButton : CallButtonBase
    {
        public IntercomDoNotDisturbButton(ILogService logService) 
            : base(logService, "ICM DnD", "ICM DnD", CallButtonTypes.Function, ButtonBoardButtonClickMode.Mometary)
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
