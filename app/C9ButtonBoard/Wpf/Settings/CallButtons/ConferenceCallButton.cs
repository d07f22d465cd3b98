/*
 * Momentary, pinnable function call button keyed CONFERENCE. Its selection hooks do nothing, so
 * AttachedToButtons stays empty and IsSelectable keeps the value the base constructor set.
 */
using C9Logging.Contracts;
using DrameNix.Common;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    public class ConferenceCallButton : CallButtonBase
    {
        public ConferenceCallButton(ILogService logService) : base(logService, "CONFERENCE", "CONFERENCE", CallButtonType.Function, ButtonBoardButtonClickMode.Mometary)
        {
        }

        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
        }

        public override void OnUnselected(BoardButton button)
        {
        }

        public override bool IsPinable => true;
    }
}
