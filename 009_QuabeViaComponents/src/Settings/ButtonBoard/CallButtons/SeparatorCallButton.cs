/*
 * Non-interactive divider entry whose key and name are both a fixed underscore string. It is made
 * unselectable in the constructor, its hooks never change that, and it cannot be pinned.
 */
using DrameNix.Contracts;
using C9Logging.Contracts;
 
namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    public class SeparatorCallButton : CallButtonBase
    {
        private const string Separator = "_______________";

        public SeparatorCallButton(ILogService logService, ButtonBoardButtonClickMode mode = ButtonBoardButtonClickMode.Both) 
            : base(logService, Separator, Separator, CallButtonTypes.Separator, mode)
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
