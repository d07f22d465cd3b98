/*
 * Function entry that toggles the handset and may be attached to any number of board keys. Each
 * non-null select adds the key to AttachedToButtons and each unselect removes it. The entry stays
 * selectable either way and cannot be pinned.
 */
using C9Logging.Contracts;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    public class HandsetToggleCallButton : CallButtonBase
    {
        public HandsetToggleCallButton(ILogService logService) : 
            base(logService, ConstantNames.HandsetToggle, ConstantNames.HandsetToggle, DrameNix.Common.CallButtonType.Function)
        {
        }

        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
            // A null button is ignored, which leaves both the attachment list and IsSelectable
            // untouched.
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

        public override bool IsPinable => false;
    }
}
