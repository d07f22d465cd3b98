/*
 * Pinnable function entry for intercom do-not-disturb that may sit on several keys. A non-null
 * select adds the key to AttachedToButtons, a non-null unselect removes it, and IsSelectable is
 * kept true on both paths.
 */
using C9Logging.Contracts;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    class IntercomDoNotDisturbButton : CallButtonBase
    {
        public IntercomDoNotDisturbButton(ILogService logService) : 
            base(logService, ConstantNames.IcmDnD, ConstantNames.IcmDnD, DrameNix.Common.CallButtonType.Function)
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
            // A null button is ignored here, just as it is when selecting.
            if (button != null)
            {
                AttachedToButtons.Remove(button);
                IsSelectable = true;
            }
        }

        public override bool IsPinable => true;
    }
}
