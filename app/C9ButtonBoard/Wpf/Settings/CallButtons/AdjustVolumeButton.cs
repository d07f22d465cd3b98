/*
 * Momentary, pinnable function call button labelled Adjust Volume. It records each non-null board
 * button it is placed on in AttachedToButtons and removes it when unselected. IsSelectable stays
 * true either way, so any number of board buttons can hold it.
 */
using C9Logging.Contracts;
using DrameNix.Common;
using System.Collections.Generic;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    class AdjustVolumeButton : CallButtonBase
    {
        public AdjustVolumeButton(ILogService logService) :
            base(logService, "Adjust Volume", "Adjust Volume", CallButtonType.Function, ButtonBoardButtonClickMode.Mometary)
        {
        }

        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
            if (button == null)
                return;

            this.AttachedToButtons.Add(button);

            this.IsSelectable = true;
        }

        public override void OnUnselected(BoardButton button)
        {
            if (button == null)
                return;

            this.AttachedToButtons.Remove(button);

            this.IsSelectable = true;
        }

        public override bool IsPinable => true;
    }
}
