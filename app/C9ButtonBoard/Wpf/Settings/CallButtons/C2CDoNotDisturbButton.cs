/*
 * Momentary, pinnable function call button keyed "C2C DnD". Selecting and unselecting add and
 * remove the board button in AttachedToButtons, and null buttons are ignored. IsSelectable stays
 * true throughout, so several board buttons can hold it at once.
 */
using C9Logging.Contracts;
using DrameNix.Common;
#pragma warning disable 67

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    class C2CDoNotDisturbButton : CallButtonBase
    {
        public C2CDoNotDisturbButton(ILogService logService) 
            : base(logService, "C2C DnD", "C2C DnD", CallButtonType.Function, ButtonBoardButtonClickMode.Mometary)
        {
        }

        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
            if (button == null)
                return;

            AttachedToButtons.Add(button);

            IsSelectable = true;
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
