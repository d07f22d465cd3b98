/*
 * Pinnable function entry whose key and name are both "C2C Priv" and which may be assigned to many
 * keys at once. Each selection records the key in AttachedToButtons and each unselection removes
 * it, while IsSelectable stays true.
 */
using C9Logging.Contracts;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    class PrivacyC2CCallButton : CallButtonBase
    {
        public PrivacyC2CCallButton(ILogService logService) : 
            base(logService, "C2C Priv", "C2C Priv", DrameNix.Common.CallButtonType.Function)
        {

        }

        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
            // Null keys are skipped, so nothing is recorded for them.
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
