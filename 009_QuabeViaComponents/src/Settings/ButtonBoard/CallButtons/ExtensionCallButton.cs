/*
 * Extension entry with no selection behaviour: both hooks are empty, so it records no keys and
 * keeps whatever selectability the base sets. It cannot be pinned.
 */
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    public class ExtensionCallButton : CallButtonBase
    {
        public ExtensionCallButton(ILogService logService, string key, string name, ButtonBoardButtonClickMode mode = ButtonBoardButtonClickMode.Both) 
            : base(logService, key, name, CallButtonTypes.Extension, mode)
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
