/*
 * Pinnable function entry for the dynamic intercom that goes on one key at a time. Selecting it
 * marks it unselectable and unselecting makes it selectable again, without tracking which key
 * holds it.
 */
using C9Logging.Contracts;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    class IntercomDirectoryButton : CallButtonBase
    {
        public IntercomDirectoryButton(ILogService logService) : 
            base(logService, ConstantNames.DynamicIntercom, ConstantNames.DynamicIntercom, DrameNix.Common.CallButtonType.Function)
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
