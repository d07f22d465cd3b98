/*
 * Fixed "FLOAT" function key in Mometary mode. Its selection hooks do nothing, so no keys are
 * recorded and selectability never changes, and it can be pinned.
 */
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    public class FloatCallButton : CallButtonBase
    {
        public FloatCallButton(ILogService logService) 
            : base(logService, "FLOAT", "FLOAT", CallButtonTypes.Function, ButtonBoardButtonClickMode.Mometary)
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
