/*
 * Pinnable function entry that opens the dial pad and can be shared across keys. It records each
 * key it is placed on in AttachedToButtons and drops the key on unselect. These handlers never
 * make it unselectable.
 */
using C9Logging.Contracts;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    class LaunchDialPadCallButton : CallButtonBase
    {
        public LaunchDialPadCallButton(ILogService logService) : 
            base(logService, ConstantNames.DialPad, ConstantNames.DialPad, DrameNix.Common.CallButtonType.Function)
        {
        }


        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
            // The null check keeps a null entry out of the attachment list and also skips the
            // IsSelectable assignment.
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
                // It stays selectable, since it can sit on several keys at once.
                IsSelectable = true;
            }
        }

        public override bool IsPinable => true;
    }
}
