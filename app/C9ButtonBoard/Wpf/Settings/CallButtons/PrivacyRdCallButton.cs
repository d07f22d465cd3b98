/*
 * Pinnable function entry whose key and name are both "RD Priv" and which can sit on several keys
 * at once. Non-null selects add the key to AttachedToButtons, non-null unselects remove it, and
 * IsSelectable remains true.
 */
using C9Logging.Contracts;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    class PrivacyRdCallButton : CallButtonBase
    {
        public PrivacyRdCallButton(ILogService logService) : 
            base(logService, "RD Priv", "RD Priv", DrameNix.Common.CallButtonType.Function)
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
            // A null button leaves the list and the flag unchanged.
            if (button != null)
            {
                AttachedToButtons.Remove(button);
                IsSelectable = true;
            }
        }

        public override bool IsPinable => true;
    }
}
