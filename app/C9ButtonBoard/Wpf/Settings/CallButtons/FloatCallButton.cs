/*
 * Momentary, pinnable function call button keyed FLOAT. Its selection hooks do nothing, leaving
 * IsSelectable as the base constructor sets it and no attachments tracked.
 */
using C9Logging.Contracts;
using DrameNix.Common;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    public class FloatCallButton : CallButtonBase
    {
        public FloatCallButton(ILogService logService) : base(logService, "FLOAT", "FLOAT", CallButtonType.Function, ButtonBoardButtonClickMode.Mometary)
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
