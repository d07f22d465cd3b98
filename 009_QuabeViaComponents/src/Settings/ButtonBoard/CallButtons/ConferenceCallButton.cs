/*
 * Fixed "CONFERENCE" function key in Mometary click mode. Its selection hooks do nothing, so it
 * never records keys or changes selectability, and it can be pinned.
 */
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    public  class ConferenceCallButton : CallButtonBase
    {
        public  ConferenceCallButton(ILogService logService) 
            : base(logService, "CONFERENCE", "CONFERENCE", CallButtonTypes.Function, ButtonBoardButtonClickMode.Mometary)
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
