/*
 * Dynamic Intercom key limited to one placement: selecting it turns selectability off and
 * unselecting turns it back on. It keeps no list of keys, and it reacts even to a null button.
 */
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    internal class IntercomDirectoryButton : CallButtonBase
    {
        public IntercomDirectoryButton(ILogService logService) 
            : base(logService, "Dynamic Intercom", "Dynamic Intercom", CallButtonTypes.Function, ButtonBoardButtonClickMode.Mometary)
        {
        }

        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
            IsSelectable = false;
        }

        public override void OnUnselected(BoardButton button)
        {
            IsSelectable = true;
        }

        public override bool IsPinable => true;
    }
}
