/*
 * Non-interactive divider row whose key and name are a fixed run of underscores and whose type is
 * Separator. It is made unselectable at construction, its select and unselect handlers do nothing,
 * and it cannot be pinned.
 */
using C9Logging.Contracts;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    public class SeparatorCallButton : CallButtonBase
    {
        private const string Separator = "_______________";

        public SeparatorCallButton(ILogService logService, ButtonBoardButtonClickMode mode = ButtonBoardButtonClickMode.Both) : 
            base(logService, Separator, Separator, DrameNix.Common.CallButtonType.Separator, mode)
        {
            IsSelectable = false;
        }

        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
        }

        public override void OnUnselected(BoardButton button)
        {
        }

        public override bool IsPinable => false;
    }
}
