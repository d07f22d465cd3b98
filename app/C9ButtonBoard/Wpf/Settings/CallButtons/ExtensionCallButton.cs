/*
 * Extension call button that cannot be pinned. Its selection hooks are empty, so attachments are
 * not tracked and IsSelectable keeps the true value set by the base constructor.
 */
using C9Logging.Contracts;
using DrameNix.Common;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    public class ExtensionCallButton : CallButtonBase
    {
        public ExtensionCallButton(ILogService logService, string key, string? name, ButtonBoardButtonClickMode mode = ButtonBoardButtonClickMode.Both) :
            base(logService, key, name, CallButtonType.Extension, mode)
        {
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
