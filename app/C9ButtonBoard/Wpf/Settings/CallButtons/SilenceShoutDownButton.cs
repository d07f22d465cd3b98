/*
 * Pinnable function entry for silencing shout that can be placed on several keys. Non-null select
 * and unselect add and remove the key in AttachedToButtons and keep IsSelectable true.
 */
using C9Logging.Contracts;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    class SilenceShoutDownButton : CallButtonBase
    {
        public SilenceShoutDownButton(ILogService logService) : 
            base(logService, ConstantNames.SilenceShout, ConstantNames.SilenceShout, DrameNix.Common.CallButtonType.Function)
        {

        }
        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
            // A null button leaves the entry unchanged.
            if (button != null)
            {
                AttachedToButtons.Add(button);
                IsSelectable = true;
            }
        }

        public override void OnUnselected(BoardButton button)
        {
            if (button != null)
            {
                AttachedToButtons.Remove(button);
                IsSelectable = true;
            }
        }

        public override bool IsPinable => true;
    }
}
