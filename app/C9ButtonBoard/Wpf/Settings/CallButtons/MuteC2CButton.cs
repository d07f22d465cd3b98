/*
 * Pinnable function entry whose key and name are both "C2C Mute" and which can be assigned to many
 * keys. Select and unselect add and remove the given key in AttachedToButtons, while IsSelectable
 * stays true.
 */
using C9Logging.Contracts;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    class MuteC2CButton : CallButtonBase
    {
        public MuteC2CButton(ILogService logService) : 
            base(logService, "C2C Mute", "C2C Mute", DrameNix.Common.CallButtonType.Function)
        {
        }

        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
            if (button != null)
            {
                AttachedToButtons.Add(button);
                IsSelectable = true;
            }
        }

        public override void OnUnselected(BoardButton button)
        {
            // A null button leaves both the list and IsSelectable as they were.
            if (button != null)
            {
                AttachedToButtons.Remove(button);
                IsSelectable = true;
            }
        }

        public override bool IsPinable => true;
    }
}
